/*
 * Drives the admin's content pages end to end through a started app host. Each test logs in, opens
 * one admin tab, then taps, types and picks by visible labels, and checks both the screen text
 * that Run returns and the page's view model taken from the host. Several tests switch the session
 * to the student with host.As so that a change is checked from the other side through the
 * student's API services, then switch back to the admin. Button ids are found in the screen text
 * with Nth and After, because list rows repeat the same labels.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.ViewModels;
using Xunit;

namespace Part002.Tests;

/// <summary>The admin's content pages, each opened from the admin tab host after a login on the login page.</summary>
public class AdminContentTests
{
    /// <summary>The n-th element whose line starts with the text, or the first button after a row's text: rows repeat them.</summary>
    static string Nth(string screen, string text, int n = 0) =>
        "#" + Regex.Matches(screen, @"#(\d+) " + Regex.Escape(text)).ElementAt(n).Groups[1].Value;

    /// <summary>
    /// After cuts the screen from the last place the row text occurs, so Nth then finds the first
    /// button with that label after the row. With rows "A … [Sil]" and "B … [Sil]", After(screen,
    /// "B", "Sil") gives B's id. If the row text is missing, LastIndexOf returns -1 and building
    /// the range throws. If no button follows the row, ElementAt throws.
    /// </summary>
    static string After(string screen, string row, string button) => Nth(screen[screen.LastIndexOf(row)..], "[" + button + "]");

    /// <summary>
    /// An announcement with the default template is saved, found in the student's feed, renamed,
    /// taken out of publication (it moves to the inactive list and leaves the feed) and deleted. A
    /// survey is then refused with one option, created with three, voted on by the student and
    /// deleted after the admin refreshes.
    /// </summary>
    [Fact]
    public async Task Announcement_with_a_template_is_edited_deactivated_and_deleted_and_a_survey_gets_the_students_vote()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Duyurular");
        var vm = host.Vm<AdminAnnouncementsPageViewModel>();
        host.Run("tap \"Yeni duyuru\"");
        Assert.Equal(ApiSettings.BaseUrl + "images/announcement-templates/Template-Default.png", ((UriImageSource)vm.AnnouncementPreviewImageSource).Uri.AbsoluteUri);
        host.Run("type Başlık Asansör bakımı");
        host.Run("type İçerik Cuma günü asansör çalışmayacak.");
        host.Run("tap Varsayılan");
        var screen = host.Run("tap \"Duyuruyu Kaydet\"");
        Assert.Contains("Duyuru kaydedildi.", screen);
        Assert.Equal("images/announcement-templates/Template-Default.png", vm.ActiveAnnouncements.Single(a => a.Title == "Asansör bakımı").ImagePath);
        // host.As swaps the session. The feed is read through the student's API service, not from
        // a screen.
        host.As("ogrenci1", "ogrenci123");
        Assert.Contains((await host.Service<StudentAnnouncementsApiService>().GetFeedAsync()).Announcements, a => a.Title == "Asansör bakımı");
        host.As("admin", "admin123");

        // After works on the screen returned by the save tap, which lists the new row with its
        // Düzenle button.
        Assert.Contains("Duyuruyu Düzenle", host.Run("tap " + After(screen, "Asansör bakımı", "Düzenle")));
        host.Run("type Başlık Asansör bakımı (cuma)");
        Assert.Contains("Duyuru güncellendi.", host.Run("tap \"Duyuruyu Güncelle\""));
        screen = host.Run("tap " + After(host.Run("screen"), "Asansör bakımı (cuma)", "Yayından kaldır"));
        Assert.Contains("Duyuru yayından kaldırıldı.", screen);
        Assert.Contains(vm.InactiveAnnouncements, a => a.Title == "Asansör bakımı (cuma)");
        host.As("ogrenci1", "ogrenci123");
        // StartsWith covers both the old title and the renamed one.
        Assert.DoesNotContain((await host.Service<StudentAnnouncementsApiService>().GetFeedAsync()).Announcements, a => a.Title.StartsWith("Asansör"));
        host.As("admin", "admin123");
        Assert.Contains("Duyuru silindi.", host.Run("tap " + After(screen, "Asansör bakımı (cuma)", "Sil")));
        Assert.DoesNotContain(vm.InactiveAnnouncements, a => a.Title.StartsWith("Asansör"));

        screen = host.Run("tap \"Yeni anket\"");
        host.Run("type \"Anket sorusu\" Çamaşırhane saatleri?");
        // All option entries share one label, so Nth picks the first. Only one option is filled,
        // so the create tap below is refused with the 2-4 message.
        host.Run("type " + Nth(screen, "entry [Seçenek]") + " Sabah");
        Assert.Contains("Anket başlığı ve 2-4 seçenek girin.", host.Run("tap \"Anketi oluştur\""));
        // The screen after adding an option has three entries. Indexes 1 and 2 are the second and
        // third entries, and the first still holds "Sabah".
        screen = host.Run("tap \"Seçenek ekle\"");
        host.Run("type " + Nth(screen, "entry [Seçenek]", 1) + " Öğle");
        host.Run("type " + Nth(screen, "entry [Seçenek]", 2) + " Akşam");
        Assert.Contains("Anket oluşturuldu.", host.Run("tap \"Anketi oluştur\""));
        host.As("ogrenci1", "ogrenci123");
        var survey = (await host.Service<StudentAnnouncementsApiService>().GetFeedAsync()).Surveys.Single(s => s.Title == "Çamaşırhane saatleri?");
        Assert.Equal(["Sabah", "Öğle", "Akşam"], survey.Options.Select(o => o.Text));
        // The vote goes to index 2, "Akşam". After the refresh the admin sees "1 Oy" and a
        // VoteCount of 1 on that option.
        Assert.True(await host.Service<StudentAnnouncementsApiService>().VoteAsync(new StudentSurveyVoteRequestDto { SurveyId = survey.Id, SurveyOptionId = survey.Options[2].Id }));
        host.As("admin", "admin123");
        screen = host.Run("tap Yenile");
        Assert.Contains("Anket: Çamaşırhane saatleri?\n  1 Oy", screen);
        Assert.Equal(1, vm.ActiveSurveys.Single(s => s.Id == survey.Id).Options[2].VoteCount);
        Assert.Contains("Anket silindi.", host.Run("tap " + After(screen, "Anket: Çamaşırhane saatleri?", "Anketi sil")));
        Assert.DoesNotContain(vm.ActiveSurveys, s => s.Id == survey.Id);
    }

    /// <summary>2 to 4 survey options (removable above 2, blank ones not counted); full limits keep the forms closed.</summary>
    [Fact]
    public void Survey_options_stay_between_two_and_four_and_a_full_limit_keeps_the_form_closed()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Duyurular");
        var vm = host.Vm<AdminAnnouncementsPageViewModel>();
        host.Run("tap \"Yeni anket\"");
        // A new survey form starts with two options. Neither can be removed, and adding is
        // allowed.
        Assert.Equal((2, false, true), (vm.SurveyOptions.Count, vm.SurveyOptions[0].CanRemove, vm.CanAddSurveyOption));
        host.Run("tap \"Seçenek ekle\"");
        host.Run("tap \"Seçenek ekle\"");
        // Two adds reach four options, and the add button is drawn disabled.
        Assert.Contains("[Seçenek ekle] (disabled)", host.Run("screen"));
        // Running the command directly on the UI thread shows that the view model refuses a fifth
        // option by itself. The count stays 4 and CanAddSurveyOption stays false.
        host.OnUiThread(() => { vm.AddSurveyOptionCommand.Execute(null); return 0; });
        Assert.Equal((4, true, false), (vm.SurveyOptions.Count, vm.SurveyOptions[0].CanRemove, vm.CanAddSurveyOption));
        // Two removals bring the form back to two options, and CanRemove turns false again.
        host.Run("tap \"Seçeneği kaldır\"");
        host.Run("tap \"Seçeneği kaldır\"");
        Assert.Equal((2, false), (vm.SurveyOptions.Count, vm.SurveyOptions[0].CanRemove));
        host.Run("type \"Anket sorusu\" Boş seçenekler");
        // Only one of the two entries is filled. The blank one is not counted, so creation is
        // refused.
        host.Run("type Seçenek Tek");
        Assert.Contains("2-4 seçenek", host.Run("tap \"Anketi oluştur\""));
        host.Run("tap Vazgeç");

        // Setting the count straight to the limit makes "Yeni duyuru" show the limit message
        // instead of opening the form.
        host.OnUiThread(() => { vm.ActiveAnnouncementCount = vm.ActiveAnnouncementLimit; return 0; });
        var screen = host.Run("tap \"Yeni duyuru\"");
        Assert.Contains("Aktif duyuru limiti dolu.", screen);
        Assert.False(vm.IsAnnouncementFormOpen);
    }

    [Fact]
    public async Task Complaint_filed_by_the_student_is_listed_and_a_target_complaint_is_highlighted()
    {
        using var host = Dorm.Start();
        host.As("ogrenci1", "ogrenci123");
        // The complaint is sent with the first catalog category's Value, not its display text.
        var rooms = ComplaintCategoryCatalog.Categories[0];
        Assert.True(await host.Service<ComplaintApiService>().CreateComplaintAsync(rooms.Value, null, "Banyo musluğu damlatıyor."));
        var screen = host.Open("admin", "admin123", "Şikayetler");
        Assert.Contains("Banyo musluğu damlatıyor.", screen);
        Assert.Contains("Ayşe Yılmaz", screen);

        var vm = host.Vm<AdminComplaintsPageViewModel>();
        var filed = vm.ActiveComplaints.First(c => c.Description == "Banyo musluğu damlatıyor.");
        ComplaintItemDto? shown = null;
        // The handler records the complaint that the view model asks the page to highlight.
        vm.ComplaintHighlightRequested += (s, c) => shown = c;
        // After the refresh the target complaint becomes HighlightedComplaintId, is passed to the
        // event and is named on screen. TargetComplaintId is then cleared to null.
        vm.TargetComplaintId = filed.Id;
        Assert.Contains("Seçili şikayet: #" + filed.Id, host.Run("tap Yenile"));
        Assert.Equal((filed.Id, filed.Id, null), (vm.HighlightedComplaintId, shown?.Id, vm.TargetComplaintId));
    }

    [Fact]
    public async Task Meal_definition_goes_into_tomorrows_dinner_which_the_student_sees_and_the_admin_edits()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Yemekler");
        var vm = host.Vm<AdminMealsPageViewModel>();
        host.Run("type \"Yemek adı\" Ezogelin Çorbası");
        host.Run("pick Kategori Çorba");
        host.Run("type Kalori 180");
        // The new meal shows in the list as name, category and calories.
        var screen = host.Run("tap \"Yemek ekle\"");
        Assert.Contains("Yemek eklendi.", screen);
        Assert.Contains("Ezogelin Çorbası - Çorba (180 kcal)", screen);

        var tomorrow = DateTime.Today.AddDays(1);
        // The calendar cell is tapped by tomorrow's day number.
        host.Run("tap " + tomorrow.Day);
        host.Run("pick Çorba Ezogelin Çorbası");
        host.Run("pick \"Ana yemek\" Tavuk Sote");
        host.Run("pick \"Yan yemek\" Pirinç Pilavı");
        // Only three of the four dinner slots are picked, so saving is refused.
        Assert.Contains("Akşam yemeği için 4 yemeğin hepsini seçin.", host.Run("tap \"Menüyü kaydet\""));
        host.Run("pick Tatlı Sütlaç");
        screen = host.Run("tap \"Menüyü kaydet\"");
        Assert.Contains("Menü kaydedildi.", screen);
        Assert.Contains("Kayıtlı menü düzenleniyor", screen);
        Assert.Contains("Ezogelin Çorbası (Çorba, 180 kcal)", host.Run("tap \"Gün detayı\""));
        host.Run("tap Tamam");
        host.As("ogrenci1", "ogrenci123");
        // The student reads tomorrow's dinner. The items come back in slot order: soup, main dish,
        // side dish, dessert.
        var menu = await host.Service<StudentMealsApiService>().GetMenuAsync(tomorrow, AdminMealsApiService.MealTypes.Dinner);
        Assert.Equal(["Ezogelin Çorbası", "Tavuk Sote", "Pirinç Pilavı", "Sütlaç"], menu.Items.Select(i => i.MealName));
        host.As("admin", "admin123");

        host.Run("pick Çorba Mercimek Çorbası");
        Assert.Contains("Menü güncellendi.", host.Run("tap \"Menüyü kaydet\""));
        Assert.Equal("Mercimek Çorbası", vm.ExistingMenus.Single(m => m.MenuDate == tomorrow && m.MealType == AdminMealsApiService.MealTypes.Dinner).Items[0].MealName);
        // Cancelling the edit clears IsEditingMenu and the picks, and the soup picker shows
        // (none).
        screen = host.Run("tap \"Düzenlemeyi iptal et\"");
        Assert.Equal((false, null), (vm.IsEditingMenu, vm.SelectedSoup));
        Assert.Contains("picker [Çorba] = (none)", screen);
    }

    /// <summary>Breakfast has two slots and needs both; the menu search narrows the lists but keeps what is picked.</summary>
    [Fact]
    public void Breakfast_needs_both_slots_and_the_menu_search_keeps_the_picks()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Yemekler");
        var vm = host.Vm<AdminMealsPageViewModel>();
        host.Run("tap " + DateTime.Today.AddDays(3).Day);
        // Switching to breakfast replaces the dinner pickers with two breakfast slots.
        var screen = host.Run("tap Kahvalti");
        Assert.Contains("picker [Kahvaltılık 2]", screen);
        Assert.DoesNotContain("picker [Çorba]", screen);
        host.Run("pick \"Kahvaltılık 1\" Peynir Tabağı");
        Assert.Contains("Kahvaltı için 2 yemeği de seçin.", host.Run("tap \"Menüyü kaydet\""));
        // The search "yumurta" narrows the options. "Peynir Tabağı" does not match it, yet it
        // stays in the list because it is already picked in slot 1, and SelectedBreakfast1 keeps
        // it.
        host.Run("type \"Menüde yemek ara\" yumurta");
        Assert.Equal(["Peynir Tabağı", "Haşlanmış Yumurta"], vm.BreakfastOptions.Select(m => m.Name));
        Assert.Equal("Peynir Tabağı", vm.SelectedBreakfast1?.Name);
        host.Run("pick \"Kahvaltılık 2\" Haşlanmış Yumurta");
        Assert.Contains("Menü kaydedildi.", host.Run("tap \"Menüyü kaydet\""));
    }

    [Fact]
    public async Task Message_to_the_student_is_answered_shown_in_the_history_and_notifications_are_cleared()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Mesajlar");
        var vm = host.Vm<AdminMessagesPageViewModel>();
        host.Run("type \"Öğrenci ara\" Ayşe");
        host.Run("tap Ara");
        // Tapping the search result opens the conversation, whose header shows the student's room.
        Assert.Contains("Ayşe Yılmaz • Oda: 101", host.Run("tap \"Ayşe Yılmaz\""));
        host.Run("type Mesajınız Yarın oda kontrolü var.");
        Assert.Contains("Mesaj gönderildi.", host.Run("tap Gönder"));

        host.As("ogrenci1", "ogrenci123");
        var messages = host.Service<StudentMessagesApiService>();
        // The student answers the newest message, the first in the list, through the student's
        // messages service.
        Assert.True(await messages.ReplyAsync((await messages.GetMyMessagesAsync())[0].MessageId, "Tamam, hazır olacağım."));
        host.As("admin", "admin123");
        // The admin's refresh shows the reply text and the "answered" status.
        var screen = host.Run("tap Yenile");
        Assert.Contains("Yanıt: Tamam, hazır olacağım.", screen);
        Assert.Contains("Öğrenci yanıtladı", screen);

        screen = host.Run("tap \"Geçmişi Göster\"");
        Assert.Contains("Yarın oda kontrolü var.", screen);
        Assert.Contains("[Geçmişi Gizle]", screen);
        // Clearing the notifications also empties the history and disables the clear command.
        screen = host.Run("tap \"Bildirimleri temizle\"");
        Assert.Contains("Bildirim yok.", screen);
        Assert.Equal((0, false, false), (vm.Notifications.Count, vm.HasHistory, vm.CanClearNotifications));
    }

    [Fact]
    public void Notifications_filter_by_read_state_and_type_and_one_is_deleted()
    {
        using var host = Dorm.Start();
        var screen = host.Open("admin", "admin123", "Bildirimler");
        var vm = host.Vm<AdminNotificationsPageViewModel>();
        Assert.Contains("Oda değişikliği talebi", screen);
        Assert.Contains("Yoklama tamamlandı", screen);

        // The unread filter shows only unread items, so the list size equals UnreadCount.
        screen = host.Run("tap Okunmamış");
        Assert.Contains("Oda değişikliği talebi", screen);
        Assert.DoesNotContain("Yoklama tamamlandı", screen);
        Assert.Equal(vm.UnreadCount, vm.Notifications.Count);
        // The read filter leaves a single item, which is also the whole ReadCount.
        screen = host.Run("tap Okunmuş");
        Assert.Equal(("Yoklama tamamlandı", 1), (vm.Notifications.Single().Title, vm.ReadCount));
        host.Run("tap Tümü");
        // The type filter shows only room requests and offers a button to remove the filter.
        screen = host.Run("pick Tür RoomRequest");
        Assert.Equal("Oda Talebi", vm.Notifications.Single().TypeLabel);
        Assert.Contains("[Tür filtresini kaldır]", screen);

        var total = vm.TotalCount;
        // With one item shown, the Sil tap deletes it and TotalCount drops by one.
        screen = host.Run("tap Sil");
        Assert.Equal(total - 1, vm.TotalCount);
        Assert.DoesNotContain("Oda değişikliği talebi", screen);
    }

    [Fact]
    public async Task Weekend_leave_of_the_student_is_filtered_by_destination_and_state_and_deleted()
    {
        using var host = Dorm.Start();
        host.As("admin", "admin123");
        var admin = host.Service<AdminWeekendLeaveApiService>();
        // All existing leaves are deleted first, so the counts below only reflect the two leaves
        // created here.
        foreach (var leave in (await admin.GetOverviewAsync()).Leaves)
            await admin.DeleteAsync(leave.Id);
        host.As("ogrenci1", "ogrenci123");
        // d is the number of days until Saturday; when today is Saturday, d is 0 and 7 is used.
        // For example, on Sunday (0) it gives 6, on Wednesday (3) it gives 3, and on Saturday it
        // gives 7.
        var saturday = DateTime.Today.AddDays(DayOfWeek.Saturday - DateTime.Today.DayOfWeek is var d and > 0 ? d : 7);
        // The first leave runs Saturday to Sunday and shows as "2 gün". The second is a one-day
        // leave a week later, so two leaves are upcoming.
        Assert.True((await host.Service<StudentWeekendLeaveApiService>().CreateAsync(saturday, saturday.AddDays(1), "Bursa")).Success);
        Assert.True((await host.Service<StudentWeekendLeaveApiService>().CreateAsync(saturday.AddDays(7), saturday.AddDays(7), "Ev")).Success);

        var screen = host.Open("admin", "admin123", "Hafta Sonu İzinleri");
        var vm = host.Vm<AdminWeekendLeavePageViewModel>();
        Assert.Contains("Yaklaşan: 2", screen);
        Assert.Contains("Ayşe Yılmaz", screen);
        Assert.Contains("2 gün", screen);
        host.Run("pick Hedef Bursa");
        screen = host.Run("tap Ara");
        Assert.Equal("Bursa", vm.Leaves.Single().Destination);
        Assert.Contains("Oda 101", screen);
        // The completed state has no leaves.
        host.Run("tap Tamamlanan");
        Assert.Equal(("completed", false), (vm.SelectedState, vm.HasLeaves));
        // The second tap on Tamamlanan comes before the delete. The only leave under the Bursa
        // filter is then deleted, so HasLeaves is false while the other leave still counts as
        // upcoming.
        host.Run("tap Tamamlanan");
        screen = host.Run("tap \"İzni sil\"");
        Assert.Equal((1, false), (vm.UpcomingCount, vm.HasLeaves));
        Assert.Contains("Yaklaşan: 1", screen);
    }
}
