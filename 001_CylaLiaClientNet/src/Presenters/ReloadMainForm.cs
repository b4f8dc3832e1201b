/*
 * Lazily creates one shared instance through which any caller can raise a parameterless event to
 * whatever handlers have subscribed.
 */
namespace CylaLia.Client.Net.Presenters;

public class ReloadMainForm
{
    private static ReloadMainForm _manager;

    public event ReloadMainFormDelegata ReloadMainFormEvent;

    public static ReloadMainForm Manager
    {
        get
        {
            if (_manager == null)
            {
                _manager = new ReloadMainForm();
            }

            return _manager;
        }
    }

    public void DoEventLoginFormLoad()
    {
        // With no subscribers the event is null, so this check makes the call do nothing instead
        // of throwing.
        if (ReloadMainFormEvent != null)
        {
            ReloadMainFormEvent();
        }
    }

    public delegate void ReloadMainFormDelegata();
}
