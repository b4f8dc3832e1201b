/*
 * Logs reported exceptions through NLog, then either raises a login-reload event or rethrows. A
 * lazily created shared instance serves callers, and LoginFormLoadAgainEvent subscribers run when
 * the reported exception's message equals the connection-error constant. SetupUnhandledExceptions
 * sends errors gathered by MauiExceptions to the same log.
 */
namespace CylaLia.Client.Net.Exceptions;

public class ExceptionManager
{
    public delegate void LoginFormLoadAgainDelegata();
    public event LoginFormLoadAgainDelegata LoginFormLoadAgainEvent;
    private static ExceptionManager _Manager;

    private static NLog.Logger log = NLog.LogManager.GetLogger("ExceptionManager");

    public static ExceptionManager Manager
    {
        get
        {
            if (_Manager == null)
            {
                _Manager = new ExceptionManager();
            }
            return _Manager;
        }
    }

    private void SaveLog(Exception exception, Exception sourceException)
    {
        log.Error("ExceptionManager | Exception | " + exception.Message);
        log.Error(sourceException, "ExceptionManager | Source Exception | ");
    }

    private void ActionForException(Exception exception, Exception sourceException)
    {
        if (exception.Message == ExceptionTypeMessage.ErrorConnection)
        {
            DoEventLoginFormLoad();

            return;
        }
        // Any other message makes CatchException throw to its caller: a new Exception built from
        // the source exception's message and inner exception.
        throw new Exception(sourceException.Message, sourceException.InnerException);
    }

    private void DoEventLoginFormLoad() 
    {
        if (LoginFormLoadAgainEvent != null)
        {
            LoginFormLoadAgainEvent();
        }
    }

    public void CatchException(Exception exception, Exception sourceException)
    {
        SaveLog(exception, sourceException);
        ActionForException(exception, sourceException);
    }


    /// <summary>
    /// Each call adds another handler, so two calls log every unhandled error twice. The first
    /// touch of MauiExceptions also runs its static setup.
    /// </summary>
    public void SetupUnhandledExceptions()
            => MauiExceptions.UnhandledException += UnhandledExceptionLog;


    void UnhandledExceptionLog(object sender, UnhandledExceptionEventArgs e)
    {
        var exception = (Exception)e.ExceptionObject;

        log.Error(exception,exception.Message);
    }
}
