// Stand-in for Plugin.Firebase.CloudMessaging (the package is not served, and no push service can be
// reached here). It holds only what OgrenciYurduTakipMobil.Services.FcmRegistrationService calls: a
// device token, made up once per run, as the plugin would hand out the token of this install.
using System;
using System.Threading.Tasks;

namespace Plugin.Firebase.CloudMessaging;

/// <summary>Entry point of the cloud-messaging plugin.</summary>
public static class CrossFirebaseCloudMessaging
{
    public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessaging();
}

public interface IFirebaseCloudMessaging
{
    Task<string> GetTokenAsync();
}

sealed class FirebaseCloudMessaging : IFirebaseCloudMessaging
{
    readonly string _token = "device-" + Guid.NewGuid().ToString("N");

    public Task<string> GetTokenAsync() => Task.FromResult(_token);
}
