/*
 * Logs in as ogrenci1 on the login page, opens one page from the student home through Dorm.Open
 * and drives it with host commands. The Admin and Student helpers swap only the session the API
 * services use, through Dorm.As. This lets a test act as the admin (send a message, save a menu,
 * post an announcement) while the student's page stays open, then switch back before the page
 * reloads. Server data persists from host to host within a run, since Dorm starts the server once.
 * Some tests therefore first clear messages or a saved preference to start from a known state.
 */
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.ViewModels;
using OgrenciYurduTakipMobil.Views.Student.StudentChildren;
using Xunit;

namespace Part002.Tests;

/// <summary>The student's pages, each opened from the student home after a login on the login page.</summary>
public class StudentPagesTests
{
    /// <summary>
    /// Returns the host so the helper can wrap Dorm.Start in a using statement.
    /// </summary>
    static MauiHost.Host Admin(MauiHost.Host host) { host.As("admin", "admin123"); return host; }

    static MauiHost.Host Student(MauiHost.Host host) { host.As("ogrenci1", "ogrenci123"); return host; }

    [Fact]
    public void Profile_shows_the_masked_id_and_debts_and_an_uploaded_photo_replaces_the_old()
    {
        using var host = Dorm.Start();
        var screen = host.Open("ogrenci1", "ogrenci123", "Profilim");
        Assert.Contains("Ayşe Yılmaz", screen);
        Assert.Contains("T.C. kimlik no: 12*******01", screen);
        Assert.Contains("Çamaşır borcu:", screen);
        var photo = Path.Combine(Path.GetTempPath(), "profile-photo.png");
        File.WriteAllBytes(photo, [137, 80, 78, 71]);

        // The tap makes the host prompt for a file, and the next Run answers with the path of the
        // small file written above.
        Assert.Contains("? pick a photo", host.Run("tap \"Fotoğraf yükle\""));
        host.Run(photo);
        var first = ((StudentProfilePageViewModel)host.CurrentPage.BindingContext).ProfileImagePath;
        host.Run("tap \"Fotoğraf yükle\"");
        screen = host.Run(photo);

        var second = ((StudentProfilePageViewModel)host.CurrentPage.BindingContext).ProfileImagePath;
        Assert.StartsWith("images/profiles/", first);
        // A second upload must give a new stored path, which the profile then shows.
        Assert.NotEqual(first, second);
        Assert.Contains("Fotoğraf: " + second, screen);
    }

    /// <summary>The server refuses a bad phone or national ID and the form shows why; a good save shows on the profile.</summary>
    [Fact]
    public void Own_profile_edit_is_saved_and_shown_and_a_bad_phone_or_id_is_refused()
    {
        using var host = Dorm.Start();
        host.Open("ogrenci1", "ogrenci123", "Profilim");
        host.Run("tap \"Profili düzenle\"");
        Assert.IsType<OwnProfileEditPage>(host.CurrentPage);
        var vm = (EditOwnStudentProfilePageViewModel)host.CurrentPage.BindingContext;
        Assert.Contains("Oda: 101", host.Run("wait"));

        // The server refuses this phone number, and the form shows Kaydedilemedi.
        host.Run("type Telefon 12345");
        Assert.Contains("Kaydedilemedi", host.Run("tap Kaydet"));
        host.Run("type Telefon 05559876543");
        host.Run("type Bölüm Fizik");
        host.Run("date BirthDate 2004-03-06");
        // Tuple elements run left to right, so the banner kind is read after the save has run.
        Assert.Equal(BaseViewModel.BannerSeverity.Success, (host.Run("tap Kaydet"), vm.BannerKind).BannerKind);
        // This ID is refused after a good save. The profile below still shows the old masked ID
        // along with the saved phone, department and date.
        host.Run("type \"T.C. kimlik no\" 1234");
        Assert.Contains("Kaydedilemedi", host.Run("tap Kaydet"));

        var screen = host.Run("back");
        Assert.IsType<StudentProfilePage>(host.CurrentPage);
        Assert.Contains("Telefon: 05559876543", screen);
        Assert.Contains("Bölüm: Fizik", screen);
        Assert.Contains("Doğum tarihi: 06.03.2004", screen);
        Assert.Contains("T.C. kimlik no: 12*******01", screen);
    }

    [Fact]
    public async Task Feed_opens_an_admin_announcement_takes_one_vote_and_the_welcome_card_stays_dismissed()
    {
        // The announcement is created in a separate host; the next host sees it because the server
        // outlives each host.
        using (var admin = Admin(Dorm.Start()))
            Assert.True(await admin.Services.GetRequiredService<AdminAnnouncementsApiService>().CreateAnnouncementAsync(
                new AdminAnnouncementUpsertRequestDto { Title = "Su kesintisi", Content = "Yarın 10:00-12:00 arası su yok." }));
        using (var host = Dorm.Start())
        {
            // Clears the saved dismissal for user 2 so the welcome card shows even if an earlier
            // run dismissed it.
            Preferences.Default.Remove("welcome_dismissed_2");
            var screen = host.Open("ogrenci1", "ogrenci123", "Duyurular");
            Assert.Contains("Hos geldiniz, Ayşe Yılmaz!", screen);
            Assert.Contains("Anket: Yemekhane saatleri uygun mu?", screen);
            Assert.Contains("2 okunmamış duyuru", screen);

            Assert.Contains("Yarın 10:00-12:00 arası su yok.", host.Run("tap \"Su kesintisi\""));
            host.Run("tap \"Duyuruyu kapat\"");
            // One vote gives 100 percent, and tapping the voted button again is refused with a
            // message.
            screen = host.Run("tap \"Oy Ver\"");
            Assert.Contains("Oy Verildi", screen);
            Assert.Contains("%100", screen);
            Assert.Contains("1 oy verildi", screen);
            Assert.Contains("Oyunuz kaydedilemedi", host.Run("tap \"Oy Verildi\""));
            // The third host checks the result of this dismissal: the welcome card stays gone on
            // the next start.
            host.Run("tap Kapat");
        }
        using (var host = Dorm.Start())
        {
            var screen = host.Open("ogrenci1", "ogrenci123", "Duyurular");
            Assert.DoesNotContain("Hos geldiniz, Ayşe Yılmaz!", screen);
            Assert.Contains("0 okunmamış duyuru", screen);
            Assert.DoesNotContain("Okunmamış", screen);
        }
    }

    [Fact]
    public async Task Message_from_the_admin_is_read_answered_and_deleted_once_resolved()
    {
        using var host = Student(Dorm.Start());
        var api = host.Services.GetRequiredService<StudentMessagesApiService>();
        // Marks every existing message read, then deletes the resolved ones, so the page opens
        // empty.
        foreach (var m in await api.GetMyMessagesAsync())
            await api.MarkReadAsync(m.MessageId);
        await api.DeleteResolvedAsync();
        Assert.Contains("Henuz mesajiniz yok.", host.Open("ogrenci1", "ogrenci123", "Mesaj"));
        // Only the service session changes; the messages page stays open.
        Admin(host);
        var admin = host.Services.GetRequiredService<AdminMessagesApiService>();
        Assert.True(await admin.SendMessageAsync(2, "Oda kontrolü yarın saat 10'da."));
        Student(host);

        // Yenile reloads the list with the student's session, which Student restored just before.
        Assert.Contains("Yeni Mesaj", host.Run("tap Yenile"));
        Assert.Contains("Oda kontrolü yarın saat 10'da.", host.Run("tap \"Yurt Müdürü\""));
        var screen = host.Run("tap \"Okundu olarak işaretle\"");
        Assert.Contains("Durum: READ", screen);
        Assert.Contains("Okunmuş: 1", screen);
        host.Run("type Yanıtınız Tamam, odada olacağım.");
        screen = host.Run("tap Yanıtla");
        Assert.Contains("Yanıtınız: Tamam, odada olacağım.", screen);
        // Once answered, the message no longer offers the reply button.
        Assert.DoesNotContain("[Yanıtla]", screen);

        Admin(host);
        // The admin side sees the reply as a STUDENT_REPLIED notification carrying the text.
        Assert.Contains(await admin.GetNotificationsAsync(), n => n.NotificationType == "STUDENT_REPLIED" && n.StudentReplyText == "Tamam, odada olacağım.");
        Student(host);
        host.Run("tap \"Mesajı kapat\"");
        Assert.Contains("Henuz mesajiniz yok.", host.Run("tap \"Okunmuş mesajları sil\""));
    }

    /// <summary>"Mesajı kapat" closes the message, another tap opens that one, deleting the read ones shows no error.</summary>
    [Fact]
    public async Task A_closed_message_stays_closed_and_deleting_the_read_one_shows_no_error()
    {
        // The admin session comes first, so both messages to user 2 exist before the UI login.
        using var host = Admin(Dorm.Start());
        foreach (var text in new[] { "Birinci mesaj.", "İkinci mesaj." })
            Assert.True(await host.Service<AdminMessagesApiService>().SendMessageAsync(2, text));
        host.Open("ogrenci1", "ogrenci123", "Mesaj");
        var vm = host.Vm<StudentMessagesPageViewModel>();
        host.Run("tap #1");
        host.Run("wait");
        host.Run("tap \"Mesajı kapat\"");
        host.Run("wait");
        Assert.False(vm.IsDetailOpen);

        host.Run("tap #2");
        host.Run("wait");
        // The assertion pairs tap #2 with Messages[1], the second item of the list.
        Assert.Equal(vm.Messages[1].MessageId, vm.SelectedMessageDetail?.MessageId);
        host.Run("tap \"Okundu olarak işaretle\"");
        host.Run("wait");
        host.Run("tap \"Okunmuş mesajları sil\"");
        host.Run("wait");
        // After the delete the detail is closed and no banner is up, so no error was shown.
        Assert.Equal((false, false), (vm.IsDetailOpen, vm.HasBanner));
    }

    /// <summary>Dinner is the default (the admin enters only breakfast and dinner); a day without a menu says so.</summary>
    [Fact]
    public async Task Meals_show_todays_dinner_an_empty_day_and_another_days_breakfast()
    {
        using var host = Dorm.Start();
        var screen = host.Open("ogrenci1", "ogrenci123", "Yemek Menüsü");
        Assert.Contains("Akşam yemeği", screen);
        Assert.Contains("Mercimek Çorbası", screen);
        // Dinner is selected on opening; the 1040 kcal total comes from the server's menu data.
        Assert.Contains("Toplam 1040 kcal", screen);

        var day = DateTime.Today.AddDays(2);
        // The calendar day is tapped by its day number, and two days ahead has no menu yet.
        screen = host.Run("tap " + day.Day);
        Assert.Contains("Bu gun icin menu girilmemis.", screen);
        Assert.Contains("Menü yok", screen);

        Admin(host);
        // Saves a breakfast of definitions 5 and 6 for that day as admin; the student then picks
        // Kahvalti on the same day.
        Assert.True(await host.Services.GetRequiredService<AdminMealsApiService>().SaveMenuAsync(new SaveDailyMealMenuRequestDto
            { MenuDate = day, MealType = AdminMealsApiService.MealTypes.Breakfast, BreakfastMealDefinitionId1 = 5, BreakfastMealDefinitionId2 = 6 }));
        Student(host);
        screen = host.Run("tap Kahvalti");
        Assert.Contains("Kahvaltı", screen);
        Assert.Contains("Peynir Tabağı", screen);
        Assert.Contains("Toplam 320 kcal", screen);
    }

    [Fact]
    public void Laundry_usage_report_adds_to_the_debt_and_the_history()
    {
        using var host = Dorm.Start();
        Assert.Contains("Henüz kullanım yok.", host.Open("ogrenci1", "ogrenci123", "Çamaşırhane"));
        var vm = (StudentLaundryPageViewModel)host.CurrentPage.BindingContext;
        var debt = vm.LaundryDebt;

        var screen = host.Run("tap \"Kullanım bildir\"");
        // One report adds 30 to the debt and one history entry; the history was empty, as the
        // first screen showed.
        Assert.Equal((debt + 30m, 1, true), (vm.LaundryDebt, vm.UsageHistory.Count, vm.IsSuccessMessage));
        Assert.Contains("Kullanim kaydedildi", screen);
        Assert.DoesNotContain("Henüz kullanım yok.", screen);
    }
}
