/*
 * Drives the login page through the host's text commands (type, tap, wait) against the dorm server
 * that Dorm.Start runs in-process. It checks which page the window lands on and what the rendered
 * screen text holds. Each test starts its own host and disposes it. The two persistence tests hand
 * the same temporary data folder to two hosts one after the other, so the second start sees what
 * the first saved. Where a value comes from server data, such as the student count or unread
 * counts, the test asks the API services for it so the assertion follows the data.
 */
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.ViewModels;
using OgrenciYurduTakipMobil.Views.Admin;
using OgrenciYurduTakipMobil.Views.Student.MyProfile;
using Xunit;

namespace Part002.Tests;

/// <summary>Login, run on LoginPage as the program starts, and the shells it opens.</summary>
public class LoginTests
{
    [Fact]
    public void Student_and_admin_each_land_in_their_shell()
    {
        using (var host = Dorm.Start())
        {
            host.LogIn("ogrenci1", "ogrenci123");
            Assert.IsType<StudentHomePage>(host.CurrentPage);
            // The student shell is a NavigationPage at window level, while CurrentPage is the home
            // page shown inside it.
            Assert.IsType<NavigationPage>(host.Window.Page);
        }
        using (var host = Dorm.Start())
        {
            var screen = host.LogIn("admin", "admin123");
            Assert.IsType<AdminTabHostPage>(host.CurrentPage);
            Assert.Contains("Yurt Müdürü", screen);
            Assert.Contains("Silme Talepleri", screen);
        }
    }

    [Fact]
    public void An_empty_field_or_a_wrong_password_shows_the_message()
    {
        using var host = Dorm.Start();
        // Both failures run in one host because a refused login stays on LoginPage, as the last
        // assertion checks.
        Assert.Contains("Kullanıcı adı ve şifre gerekli.", host.LogIn("ogrenci1", ""));
        Assert.Contains("Kullanıcı adı veya şifre hatalı.", host.LogIn("ogrenci1", "yanlis"));
        Assert.IsType<LoginPage>(host.CurrentPage);
    }

    [Fact]
    public async Task The_login_page_shows_the_student_count()
    {
        using var host = Dorm.Start();
        var count = (await host.Services.GetRequiredService<PublicStatsApiService>().GetStudentCountAsync())!.Count;
        // The leading newline requires the count to begin a line of the screen text.
        Assert.Contains($"\n{count} öğrenci", host.Run("wait"));
    }

    [Fact]
    public void The_eye_shows_and_hides_the_password()
    {
        using var host = Dorm.Start();
        Assert.Contains("entry [Şifre] = ****", host.Run("type Şifre gizli1"));
        // Each tap on the eye flips the entry between masked and plain text.
        Assert.Contains("entry [Şifre] = \"gizli1\"", host.Run("tap PasswordEye"));
        Assert.Contains("entry [Şifre] = ****", host.Run("tap PasswordEye"));
    }

    [Fact]
    public void The_language_menu_switches_the_login_labels()
    {
        using var host = Dorm.Start();
        try
        {
            // The menu button shows the current language code, which reads EN after the switch.
            host.Run("tap TR");
            var screen = host.Run("tap English");
            Assert.Contains("[EN]", screen);
            Assert.Contains("entry [User name]", screen);
            Assert.Contains("Remember me", screen);
            Assert.Contains(" students", screen);
            Assert.Contains("User name and password are required.", host.Run("tap \"Sign in\""));
            host.Run("tap EN");
            Assert.Contains("entry [Kullanıcı adı]", host.Run("tap Türkçe"));
        }
        finally
        {
            // The language is set through a static call, so it is reset here even when an
            // assertion fails; otherwise later hosts would show English labels.
            host.OnUiThread(() => { LocalizationService.SetLanguage("tr"); return 0; });
        }
    }

    /// <summary>Quit and start again on the same data: still logged in, in the role's shell.</summary>
    [Fact]
    public void Remember_me_keeps_the_session_for_the_next_start()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        using (var host = Dorm.Start(data))
            host.LogIn("ogrenci1", "ogrenci123", remember: true);
        // The first host is disposed before this one starts on the same folder.
        using (var host = Dorm.Start(data))
        {
            Assert.IsType<StudentHomePage>(host.CurrentPage);
            Assert.Contains("Ayşe Yılmaz", host.Run("wait"));
        }
    }

    [Fact]
    public async Task Student_home_shows_name_room_department_and_unread_counts()
    {
        using var host = Dorm.Start();
        var session = host.Services.GetRequiredService<UserSessionService>();
        var admin = (await host.Services.GetRequiredService<AuthApiService>().LoginAsync("admin", "admin123"))!;
        // The admin message to user 2 is sent through the services before the UI login, so the
        // home page already has an unread message when it opens.
        session.SetSession(admin.UserId, admin.FullName, admin.Role, admin.Token, false);
        Assert.True(await host.Services.GetRequiredService<AdminMessagesApiService>().SendMessageAsync(2, "Oda kontrolü yarın"));
        await session.LogoutAsync();

        var screen = host.LogIn("ogrenci1", "ogrenci123");
        // These calls run after the UI login, so they use the student's session and give the
        // values the home page should show.
        var profile = (await host.Services.GetRequiredService<StudentApiService>().GetProfileAsync())!;
        var messages = await host.Services.GetRequiredService<StudentMessagesApiService>().GetUnreadCountAsync();
        var announcements = await host.Services.GetRequiredService<StudentAnnouncementsApiService>().GetUnreadCountAsync();
        var vm = (StudentHomePageViewModel)host.CurrentPage.BindingContext;

        Assert.Contains("Ayşe Yılmaz", screen);
        Assert.Contains($"{profile.RoomCategory} • 101", screen);
        Assert.Contains("\n" + profile.Department, screen);
        Assert.Contains($"[Mesajlarim • {messages} okunmamis]", screen);
        Assert.Equal(announcements, vm.UnreadAnnouncementCount);
        // Checks both ways: the new-announcement text shows exactly when the count is above zero.
        Assert.Equal(announcements > 0, screen.Contains($"{announcements} yeni duyuru"));
    }

    /// <summary>Logout shows LoginPage and forgets the remembered session: the next start asks again.</summary>
    [Fact]
    public void Logout_goes_back_to_the_login_page()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        using (var host = Dorm.Start(data))
        {
            host.LogIn("ogrenci1", "ogrenci123", remember: true);
            host.Run("tap \"Çıkış yap\"");
            Assert.IsType<LoginPage>(host.CurrentPage);
        }
        // Starting again on the same folder lands on LoginPage, so the logout cleared the
        // remembered session.
        using (var host = Dorm.Start(data))
            Assert.IsType<LoginPage>(host.CurrentPage);
    }
}
