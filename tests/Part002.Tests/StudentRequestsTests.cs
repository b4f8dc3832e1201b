/*
 * Drives the student side of the dorm app end to end through a test host. Each test starts a host,
 * logs in as the same student account and opens a page from the student home. It then mixes
 * scripted screen commands ("tap", "type", "wait") with direct view-model command calls run on the
 * UI thread. Assertions read both the page's view model and the rendered screen text. The
 * weekend-leave and account-deletion tests change state on a server shared across tests, so they
 * delete leaves or cancel the deletion before finishing.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.ViewModels;
using OgrenciYurduTakipMobil.Views.Deletion;
using OgrenciYurduTakipMobil.Views.Student.MyProfile;
using OgrenciYurduTakipMobil.Views.Student.StudentChildren;
using Xunit;

namespace Part002.Tests;

/// <summary>The student's requests: complaints, weekend leave, account deletion and its gate.</summary>
public class StudentRequestsTests
{
    /// <summary>Logs the student in on the login page and opens the page from the student home (or where the login routes).</summary>
    static TViewModel Open<TViewModel>(MauiHost.Host host, string? homeButton = null)
    {
        // With no home button only the login runs, so the test stays wherever the login routes;
        // otherwise the named button is tapped on the student home after logging in.
        if (homeButton == null)
            host.LogIn("ogrenci1", "ogrenci123");
        else
            host.Open("ogrenci1", "ogrenci123", homeButton);
        return host.Vm<TViewModel>();
    }

    [Fact]
    public async Task A_complaint_needs_its_subcategory_or_description_then_shows_in_the_active_list()
    {
        using var host = Dorm.Start();
        var vm = Open<ComplaintsPageViewModel>(host, "Şikayetlerim");

        // The first Gönder with category "Diğer" and no description is refused with the
        // description message. Picking "Odalar hakkında" without a subcategory is then refused
        // with the subcategory message, so both checks are exercised in turn.
        host.Run("tap \"Yeni şikayet\"");
        host.Run("tap Diğer");
        host.Run("tap Gönder");
        Assert.Equal("Şikayetini kısaca açıkla.", vm.Message);
        host.Run("tap \"Odalar hakkında\"");
        host.Run("tap Gönder");
        Assert.Equal("Bir alt kategori seç.", vm.Message);
        host.Run("tap \"Su Akıntısı\"");
        host.Run("type Açıklama Tavandan su damlıyor");
        host.Run("tap Gönder");
        // The wait lets the asynchronous submit finish before Message and the active list are
        // read.
        host.Run("wait");

        Assert.Equal("Şikayetin iletildi.", vm.Message);
        Assert.Contains(vm.ActiveComplaints, c => (c.Category, c.SubCategory, c.Description) == ("Odalar hakkında", "Su Akıntısı", "Tavandan su damlıyor"));
        Assert.Contains("Tavandan su damlıyor", host.Screen());
    }

    [Fact]
    public async Task A_weekend_leave_is_picked_on_the_calendar_saved_edited_and_deleted()
    {
        using var host = Dorm.Start();
        var vm = Open<StudentWeekendLeavePageViewModel>(host, "Hafta Sonu İzni");
        // Unlocked days in calendar order, so open[0] is the earliest selectable day.
        var open = vm.CalendarMonths.SelectMany(m => m.Days).Where(d => !d.IsLocked).ToList();
        void Pick(DateTime from, DateTime to)
        {
            // Selects a range by executing SelectDayCommand twice on the UI thread, start day then
            // end day; passing the same date twice gives a one-day range. First throws if the date
            // is not on the calendar.
            foreach (var date in new[] { from, to })
                Do(host, () => vm.SelectDayCommand.Execute(vm.CalendarMonths.SelectMany(m => m.Days).First(d => d.Date == date)));
        }
        // For example, if open[0] is a Saturday, nextWeek is the following Saturday, and the test
        // relies on that day also being on the calendar.
        var (first, nextWeek) = (open[0].Date, open[0].Date.AddDays(7));

        host.Run("tap \"Yeni izin\"");
        host.Run("tap \"Hedef: Seçiniz\"");
        host.Run("type \"Hedef ara\" ev");
        Assert.Equal(["Ev"], vm.FilteredDestinations);
        host.Run("tap Ev");
        // A range from first to nextWeek covers weekdays, so saving it must be refused with the
        // out-of-weekend message.
        Pick(first, nextWeek);
        host.Run("tap \"Ev için dönüş tarihini kaydet\"");
        host.Run("wait");
        Assert.Contains("Seçili aralık izin verilen hafta sonu günleri dışında.", host.Screen());

        Pick(first, first);
        host.Run("tap \"Ev için dönüş tarihini kaydet\"");
        host.Run("wait");
        Assert.Contains("Hafta sonu izin kaydın oluşturuldu.", host.Screen());
        var leave = Assert.Single(vm.UpcomingLeaves);
        Assert.Equal((first, "Ev"), (leave.DepartureDate, leave.Destination));
        Assert.StartsWith("Düzenleme için kalan süre", leave.CountdownText);

        host.Run("tap Düzenle");
        // Editing changes the same record, so UpcomingLeaves still holds exactly one leave, now
        // starting at nextWeek.
        Pick(nextWeek, nextWeek);
        host.Run("tap Güncelle");
        host.Run("wait");
        Assert.Equal("İzin düzenlemesi kaydedildi.", vm.StatusText);
        Assert.Equal(nextWeek, Assert.Single(vm.UpcomingLeaves).DepartureDate);

        host.Run("tap Sil");
        host.Run("wait");
        Assert.Equal("İzin silindi.", vm.StatusText);
        Assert.Empty(vm.UpcomingLeaves);
    }

    /// <summary>"Düzenlemeyi bırak" shows while a saved leave is edited and returns the form to a new request.</summary>
    [Fact]
    public async Task Editing_a_saved_leave_can_be_left_for_a_new_request()
    {
        using var host = Dorm.Start();
        var vm = Open<StudentWeekendLeavePageViewModel>(host, "Hafta Sonu İzni");
        // The leave is created straight through the API service, using the page's
        // SelectedDepartureDate as both ends. Yenile and a 600 ms wait reload the list so that
        // Düzenle appears.
        Assert.True((await host.Service<StudentWeekendLeaveApiService>().CreateAsync(vm.SelectedDepartureDate, vm.SelectedDepartureDate, "Ev")).Success);
        host.Run("tap Yenile");
        host.Run("wait 600");

        // Run returns the screen text after the command, so the tap's result is checked directly.
        Assert.Contains("[Düzenlemeyi bırak]", host.Run("tap Düzenle"));
        var screen = host.Run("tap \"Düzenlemeyi bırak\"");
        Assert.Contains("Yeni bir yolculuk plan et", screen);
        Assert.DoesNotContain("Düzenlemeyi bırak", screen);
        // The leave is deleted at the end so it does not stay on the server.
        host.Run("tap Sil");
        host.Run("wait");
    }

    [Fact]
    public async Task With_two_leaves_ahead_creation_is_closed_and_a_third_is_refused()
    {
        using var host = Dorm.Start();
        var vm = Open<StudentWeekendLeavePageViewModel>(host, "Hafta Sonu İzni");
        var api = host.Services.GetRequiredService<StudentWeekendLeaveApiService>();
        // Deletes every upcoming leave returned by GetMyRequestsAsync.
        async Task ClearLeaves()
        {
            foreach (var leave in (await api.GetMyRequestsAsync()).Summary.UpcomingLeaves)
                await api.DeleteAsync(leave.Id);
        }
        // Another test (the admin's weekend-leave list) may have left a leave on the shared server.
        await ClearLeaves();
        var first = vm.CalendarMonths.SelectMany(m => m.Days).First(d => !d.IsLocked).Date;
        try
        {
            // Two one-day leaves a week apart reach the limit of two named in the message.
            foreach (var week in new[] { 0, 7 })
                Assert.True((await api.CreateAsync(first.AddDays(week), first.AddDays(week), "Ev")).Success);
            host.Run("tap Yenile");
            host.Run("wait 600");
            Assert.True(vm.IsCreationClosed);
            Assert.Contains("En fazla 2 ileri tarihli izin kaydın olabilir.", host.Screen());

            // The commands are executed directly instead of tapped, so the view model's own limit
            // check runs even though creation shows as closed; the whole block runs in one
            // UI-thread call.
            Do(host, () =>
            {
                vm.SelectDestinationCommand.Execute("Ev");
                vm.SelectDayCommand.Execute(vm.CalendarMonths.SelectMany(m => m.Days).First(d => d.Date == first.AddDays(14)));
                vm.SaveCommand.Execute(null);
            });
            host.Run("wait");
            Assert.Equal(("En fazla 2 ileri tarihli izin kaydın olabilir.", false), (vm.StatusText, vm.IsSuccessStatus));
        }
        finally
        {
            // Runs even when an assertion fails, so the two leaves never remain.
            await ClearLeaves();
        }
    }

    [Fact]
    public async Task Deleting_the_account_counts_down_attempts_logs_out_and_the_gate_cancels_or_accepts()
    {
        using var host = Dorm.Start();
        var deletion = host.Services.GetRequiredService<AccountDeletionApiService>();
        var session = host.Services.GetRequiredService<UserSessionService>();
        var vm = Open<DeleteAccountPageViewModel>(host, "Hesabımı sil");
        try
        {
            host.Run("tap Devam");
            Assert.Equal("Bir neden seç.", vm.BannerText);
            host.Run("tap \"Yurttan ayrılıyorum\"");
            host.Run("tap Devam");
            host.Run("type E-posta ayse@example.com");
            // The code is read from the server's console output while it is sent.
            var code = SendCode(host, "tap \"Kod gönder\"");
            Assert.True(vm.IsCodeStep);
            Assert.StartsWith("Kodun geçerlilik süresi: 09:", vm.CodeCountdownText);

            // Types a code sure to differ from the real one: 222222 when the real code is 111111,
            // otherwise 111111. One wrong attempt leaves 2 of 3.
            host.Run($"type \"Doğrulama kodu\" {(code == "111111" ? "222222" : "111111")}");
            host.Run("tap \"Doğrula ve hesabı sil\"");
            host.Run("wait");
            Assert.Equal(("Kod hatalı. Kalan deneme: 2", "Kalan deneme hakkı: 2"), (vm.BannerText, vm.AttemptsRemainingText));
            host.Run($"type \"Doğrulama kodu\" {code}");
            host.Run("tap \"Doğrula ve hesabı sil\"");
            host.Run("wait");
            // The correct code ends the session and returns to the login page.
            Assert.IsType<LoginPage>(host.CurrentPage);
            Assert.False(session.IsLoggedIn);

            // Logged in again with the deletion pending: the gate (as the login routes there).
            Open<PendingDeletionGatePageViewModel>(host);
            Assert.Matches(@"Kalan süre: 6 gün \d\d:\d\d:\d\d", host.Screen());
            host.Run("tap \"Silme talebini iptal et\"");
            host.Run("wait");
            Assert.IsType<StudentHomePage>(host.CurrentPage);
            // After cancelling, the status State is 0 again.
            Assert.Equal(0, (await deletion.GetStatusAsync()).State);

            // A new deletion request is started through the API, and the gate page is resolved
            // from the container and set as the window root on the UI thread.
            await deletion.StartAsync(new() { Email = "ayse@example.com", Reason = 1 });
            var gate = host.OnUiThread(() => host.Services.GetRequiredService<PendingDeletionGatePage>());
            host.OnUiThread(() => host.Window.Page = new NavigationPage(gate));
            host.Run("wait");
            host.Run("tap \"Kabul et ve çıkış yap\"");
            host.Run("wait");
            Assert.IsType<LoginPage>(host.CurrentPage);
            Assert.False(session.IsLoggedIn);
        }
        finally
        {
            // Logs in again so CancelAsync runs with a session and drops any deletion left pending
            // by a failed step.
            Open<object>(host);
            await deletion.CancelAsync();
        }
    }

    [Fact]
    public async Task Three_wrong_codes_drop_the_request_and_the_flow_goes_back_to_the_email()
    {
        using var host = Dorm.Start();
        var vm = Open<DeleteAccountPageViewModel>(host, "Hesabımı sil");
        host.Run("tap \"Uygulamayı artık kullanmıyorum\"");
        host.Run("tap Devam");
        host.Run("type E-posta ayse@example.com");
        var code = SendCode(host, "tap \"Kod gönder\"");

        // Three wrong codes use up every attempt, so the request is dropped and the flow returns
        // to the email step.
        foreach (var _ in Enumerable.Range(0, 3))
        {
            host.Run($"type \"Doğrulama kodu\" {(code == "111111" ? "222222" : "111111")}");
            host.Run("tap \"Doğrula ve hesabı sil\"");
            host.Run("wait");
        }

        Assert.Equal("Kod hatalı. Kalan deneme: 0", vm.BannerText);
        Assert.True(vm.IsEmailStep);
        Assert.Equal(0, (await host.Services.GetRequiredService<AccountDeletionApiService>().GetStatusAsync()).State);
    }

    /// <summary>
    /// Wraps the action in a delegate that returns 0, since OnUiThread runs a value-returning
    /// function.
    /// </summary>
    static void Do(MauiHost.Host host, Action action) => host.OnUiThread(() => { action(); return 0; });

    /// <summary>Runs the command that sends the code and reads the code off the server's console.</summary>
    static string SendCode(MauiHost.Host host, string command)
    {
        // Console.Out is swapped for a StringWriter and restored in finally even if Run throws;
        // the regex takes the digits after "deletion code for <address>:".
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            host.Run(command);
            host.Run("wait");
        }
        finally { Console.SetOut(console); }
        return Regex.Match(output.ToString(), @"deletion code for \S+: (\d+)").Groups[1].Value;
    }
}
