/*
 * Listens for result broadcasts and compares the reported active profile name with the one given
 * at construction. The existing-profile callback runs when the names match ignoring case. The
 * new-profile callback runs when they differ or the reported name is null or empty. Broadcasts
 * with another action, or without the active-profile extra, invoke neither callback.
 */
using Android.App;
using Android.Content;

namespace CylaLia.Client.Net.Platforms.Android;

public class DataWedgeReceiver : BroadcastReceiver {
    public static string IntentAction = "com.symbol.datawedge.api.RESULT_ACTION";
    public static string IntentCategory = "android.intent.category.DEFAULT";
    private static string EXTRA_GET_ACTIVE_PROFILE = "com.symbol.datawedge.api.RESULT_GET_ACTIVE_PROFILE";
    private string DataWedgeProfileName = null;

    public DataWedgeReceiver(string dataWedgeProfileName) {
        DataWedgeProfileName = dataWedgeProfileName;
    }

    public delegate void SetupExistingProfile();

    public delegate void SetupNewProfile();

    /// <summary>
    /// Assigned by the owner after construction; a handler left null is skipped silently.
    /// </summary>
    public SetupExistingProfile? SetupExistingProfileHandler;
    public SetupNewProfile? SetupNewProfileHandler;

    public override void OnReceive(Context context, Intent intent) {
        if (intent.Action.Equals(IntentAction)) {
            if (intent.HasExtra(EXTRA_GET_ACTIVE_PROFILE)) {
                string activeProfile = intent.GetStringExtra(EXTRA_GET_ACTIVE_PROFILE);
                if(!string.IsNullOrEmpty(activeProfile)) {

                    // For example, a reported "Scanner" matches a configured "SCANNER", so the
                    // existing profile is reused.
                    if(activeProfile.Equals(DataWedgeProfileName,StringComparison.InvariantCultureIgnoreCase)) {
                        SetupExistingProfileHandler?.Invoke();
                    }
                    else { SetupNewProfileHandler?.Invoke(); }
                }
                else { SetupNewProfileHandler?.Invoke(); }
            }
        }
    }
}
