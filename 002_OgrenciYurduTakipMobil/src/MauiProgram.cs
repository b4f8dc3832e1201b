/*
 * Builds the MAUI host with App as its root and fills the service container that App and the pages
 * later draw from. The session, the API client and the API services are registered as singletons,
 * so each is created once on first request and shared by everything that asks for it. View models
 * and pages are transient, so each resolve constructs a new one with its own state. Nothing is
 * constructed here: the container creates each type when it is first resolved and fills its
 * constructor parameters from these registrations.
 */
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.ViewModels;
using OgrenciYurduTakipMobil.Views.Admin;
using OgrenciYurduTakipMobil.Views.Bina;
using OgrenciYurduTakipMobil.Views.Deletion;
using OgrenciYurduTakipMobil.Views.Student.MyProfile;
using OgrenciYurduTakipMobil.Views.Student.StudentChildren;

namespace OgrenciYurduTakipMobil;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        // App receives the built IServiceProvider in its constructor and uses it in CreateWindow
        // to resolve UserSessionService and LoginPage, so both must stay registered below.
        builder.UseMauiApp<App>();

        // AuthenticatedApiClient holds the one HttpClient of every service (base address
        // ApiSettings.BaseUrl, bearer token, 401 redirect).
        builder.Services.AddSingleton<UserSessionService>();
        // As singletons, the session and the client are the same objects in every service that
        // depends on them, so all of those services share one session and one client.
        builder.Services.AddSingleton<AuthenticatedApiClient>();

        // Each API service is built once and handed to every view model that requests it, so
        // anything it stores lives for the whole app run, across page visits.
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

        // Transient means each resolve makes a new view model, so reopening a page starts from
        // fresh state instead of whatever the last visit left. Two pages that resolve the same
        // type get separate instances.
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

        // Pages are transient as well. App resolves LoginPage from this container when it creates
        // the window, so this registration is needed for the start screen whenever no session is
        // restored.
        builder.Services.AddTransient<LoginPage>();
        builder.Services.AddTransient<StudentHomePageViewModel>();
        builder.Services.AddTransient<StudentHomePage>();
        builder.Services.AddTransient<AdminTabHostViewModel>();
        builder.Services.AddTransient<AdminTabHostPage>();
        builder.Services.AddTransient<StudentProfilePageViewModel>();
        builder.Services.AddTransient<StudentLaundryPageViewModel>();
        builder.Services.AddTransient<StudentProfilePage>();
        builder.Services.AddTransient<StudentAnnouncementsPage>();
        builder.Services.AddTransient<StudentMessagesPage>();
        builder.Services.AddTransient<StudentMealsPage>();
        builder.Services.AddTransient<StudentLaundryPage>();
        builder.Services.AddTransient<ComplaintsPageViewModel>();
        builder.Services.AddTransient<ComplaintsPage>();
        builder.Services.AddTransient<StudentWeekendLeavePageViewModel>();
        builder.Services.AddTransient<StudentWeekendLeavePage>();
        builder.Services.AddTransient<DeleteAccountPageViewModel>();
        builder.Services.AddTransient<DeleteAccountPage>();
        builder.Services.AddTransient<PendingDeletionGatePage>();
        builder.Services.AddTransient<AdminUsersPageViewModel>();
        builder.Services.AddTransient<AdminUsersPage>();
        builder.Services.AddTransient<AdminStudentDetailPageViewModel>();
        builder.Services.AddTransient<StudentManagementPage>();
        builder.Services.AddTransient<EditStudentProfilePage>();
        builder.Services.AddTransient<AdminTutanaklarPageViewModel>();
        builder.Services.AddTransient<AdminTutanaklarPage>();
        builder.Services.AddTransient<AdminRoomsPageViewModel>();
        builder.Services.AddTransient<AdminRoomsPage>();
        builder.Services.AddTransient<AdminRoomDetailPageViewModel>();
        builder.Services.AddTransient<AdminRoomDetailPage>();
        builder.Services.AddTransient<AdminPendingDeletionsPage>();
        builder.Services.AddTransient<AdminAnnouncementsPageViewModel>();
        builder.Services.AddTransient<AdminAnnouncementsPage>();
        builder.Services.AddTransient<AdminComplaintsPageViewModel>();
        builder.Services.AddTransient<AdminComplaintsPage>();
        builder.Services.AddTransient<AdminMealsPageViewModel>();
        builder.Services.AddTransient<AdminMealsPage>();
        builder.Services.AddTransient<AdminMessagesPage>();
        builder.Services.AddTransient<AdminNotificationsPageViewModel>();
        builder.Services.AddTransient<AdminNotificationsPage>();
        builder.Services.AddTransient<AdminWeekendLeavePage>();

        // Build turns the registrations into the provider that is handed to App; the types are
        // still created only when they are first resolved.
        return builder.Build();
    }
}
