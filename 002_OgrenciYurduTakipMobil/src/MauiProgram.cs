using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        // AuthenticatedApiClient holds the one HttpClient of every service (base address
        // ApiSettings.BaseUrl, bearer token, 401 redirect).
        builder.Services.AddSingleton<UserSessionService>();
        builder.Services.AddSingleton<AuthenticatedApiClient>();

        builder.Services.AddSingleton<AuthApiService>();
        builder.Services.AddSingleton<PublicStatsApiService>();
        builder.Services.AddSingleton<AccountDeletionApiService>();
        builder.Services.AddSingleton<FcmRegistrationService>();
        builder.Services.AddSingleton<ForegroundNotificationService>();
        builder.Services.AddSingleton<FeedbackApiService>();
        builder.Services.AddSingleton<StudentApiService>();
        builder.Services.AddSingleton<StudentAnnouncementsApiService>();
        builder.Services.AddSingleton<StudentMessagesApiService>();
        builder.Services.AddSingleton<StudentMealsApiService>();
        builder.Services.AddSingleton<StudentLaundryApiService>();
        builder.Services.AddSingleton<StudentWeekendLeaveApiService>();
        builder.Services.AddSingleton<ComplaintApiService>();
        builder.Services.AddSingleton<AdminAnnouncementsApiService>();
        builder.Services.AddSingleton<AdminMealsApiService>();
        builder.Services.AddSingleton<AdminMessagesApiService>();
        builder.Services.AddSingleton<AdminNotificationsApiService>();
        builder.Services.AddSingleton<AdminRoomsApiService>();
        builder.Services.AddSingleton<AdminUsersApiService>();
        builder.Services.AddSingleton<AdminLatePaymentsApiService>();
        builder.Services.AddSingleton<AdminWeekendLeaveApiService>();

        builder.Services.AddTransient<LoginPageViewModel>();
        builder.Services.AddTransient<EditOwnStudentProfilePageViewModel>();
        builder.Services.AddTransient<PendingDeletionGatePageViewModel>();
        builder.Services.AddTransient<StudentAnnouncementsHubViewModel>();
        builder.Services.AddTransient<StudentAnnouncementsPageViewModel>();
        builder.Services.AddTransient<StudentMessagesPageViewModel>();
        builder.Services.AddTransient<StudentMealsPageViewModel>();
        builder.Services.AddTransient<AdminMessagesPageViewModel>();
        builder.Services.AddTransient<AdminPendingDeletionsPageViewModel>();
        builder.Services.AddTransient<AdminWeekendLeavePageViewModel>();
        builder.Services.AddTransient<EditStudentProfilePageViewModel>();

        builder.Services.AddTransient<LoginPage>();

        return builder.Build();
    }
}
