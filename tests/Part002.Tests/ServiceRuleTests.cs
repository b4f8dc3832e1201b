/*
 * Calls the API services directly, with no page, and sets the token they send through
 * UserSessionService before each call. The tests pin down login results, what a 401 does to the
 * session and the window, and that the server refuses a student token on an admin call.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using Xunit;

namespace Part002.Tests;

/// <summary>The rules the API services rest on: login, the 401 redirect and the role check.</summary>
public class ServiceRuleTests
{
    [Fact]
    public async Task Login_gives_token_and_role_only_for_the_right_password()
    {
        using var host = Dorm.Start();
        var auth = host.Services.GetRequiredService<AuthApiService>();

        var student = await auth.LoginAsync("ogrenci1", "ogrenci123");
        Assert.NotNull(student);
        Assert.False(string.IsNullOrEmpty(student.Token));
        // UserId 2 is the student the other tests send admin messages to.
        Assert.Equal(("Student", "Ayşe Yılmaz", 2), (student.Role, student.FullName, student.UserId));
        Assert.Equal("Admin", (await auth.LoginAsync("admin", "admin123"))?.Role);
        Assert.Null(await auth.LoginAsync("ogrenci1", "yanlis"));
    }

    [Fact]
    public async Task A_401_while_logged_in_logs_out_and_shows_the_login_page()
    {
        using var host = Dorm.Start();
        var session = host.Services.GetRequiredService<UserSessionService>();
        // A blank page goes up first, so a LoginPage seen afterwards can only come from the 401
        // handling.
        host.OnUiThread(() => host.Window.Page = new ContentPage());
        // rememberMe is true so the later RestoreSession check proves the stored session was
        // erased too.
        session.SetSession(2, "Ayşe Yılmaz", "Student", "expired-token", rememberMe: true);

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => host.Services.GetRequiredService<StudentApiService>().GetProfileAsync());
        // Lets the UI thread run the navigation before the page is checked.
        host.Run("wait");

        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        Assert.False(session.IsLoggedIn);
        Assert.False(session.RestoreSession());
        Assert.IsType<LoginPage>(host.CurrentPage);
    }

    [Fact]
    public async Task A_student_token_is_refused_on_an_admin_call()
    {
        using var host = Dorm.Start();
        var session = host.Services.GetRequiredService<UserSessionService>();
        var auth = host.Services.GetRequiredService<AuthApiService>();
        var rooms = host.Services.GetRequiredService<AdminRoomsApiService>();

        var admin = (await auth.LoginAsync("admin", "admin123"))!;
        session.SetSession(admin.UserId, admin.FullName, admin.Role, admin.Token, rememberMe: false);
        Assert.Equal(4, (await rooms.GetRoomsAsync()).TotalRoomCount);

        var student = (await auth.LoginAsync("ogrenci1", "ogrenci123"))!;
        session.SetSession(student.UserId, student.FullName, student.Role, student.Token, rememberMe: false);
        // The same service object is reused after SetSession, so this relies on each call reading
        // the token from the session at call time; the refusal comes back as 401.
        var error = await Assert.ThrowsAsync<HttpRequestException>(rooms.GetRoomsAsync);
        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
    }
}
