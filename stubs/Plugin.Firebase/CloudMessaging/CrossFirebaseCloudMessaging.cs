// Stand-in for Plugin.Firebase.CloudMessaging (the package is not served). It holds only what
// OgrenciYurduTakipMobil.Services.FcmRegistrationService calls; it calls nothing yet.
namespace Plugin.Firebase.CloudMessaging;

/// <summary>Entry point of the cloud-messaging plugin.</summary>
public static class CrossFirebaseCloudMessaging
{
}
