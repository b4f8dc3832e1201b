#if ANDROID
using Microsoft.Maui.ApplicationModel;

namespace OgrenciYurduTakipMobil.Helpers;

public class GalleryPermission : Microsoft.Maui.ApplicationModel.Permissions.BasePlatformPermission
{
    /// <summary>
    /// The media images permission is always listed. Storage read is a runtime permission only on
    /// API level S or lower.
    /// </summary>
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions
    {
        get
        {
            return new List<(string androidPermission, bool isRuntime)>
            {
                (global::Android.Manifest.Permission.ReadMediaImages, true),
                (global::Android.Manifest.Permission.ReadExternalStorage, global::Android.OS.Build.VERSION.SdkInt <= global::Android.OS.BuildVersionCodes.S)
            }.ToArray();
        }
    }
}
#endif
