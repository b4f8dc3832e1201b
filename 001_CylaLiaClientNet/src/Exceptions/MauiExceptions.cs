namespace CylaLia.Client.Net.Exceptions;

/// <summary>
/// Gathers domain, unobserved task and WinUI unhandled errors into one event.
/// </summary>
public static class MauiExceptions
{
    static Exception _lastFirstChanceException;

    public static event UnhandledExceptionEventHandler UnhandledException;

    /// <summary>
    /// Reads Application.Current at type initialisation, so the class must first be touched after
    /// the WinUI application exists.
    /// </summary>
    static MauiExceptions()
    {
        TaskScheduler.UnobservedTaskException += (sender, args) =>
            UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(args.Exception, false));

        // Remembers the most recent thrown exception so that a later unhandled one without a stack
        // trace can be replaced by it.
        AppDomain.CurrentDomain.FirstChanceException += (_, args) =>
            _lastFirstChanceException = args.Exception;

        // Each domain error raises UnhandledException once, with a stackless exception replaced.
        AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
        {
            var exception = args.ExceptionObject as Exception;

            if (exception.StackTrace is null)
            {
                exception = _lastFirstChanceException;
            }

            UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(exception, true));
        };

#if WINDOWS
        Microsoft.UI.Xaml.Application.Current.UnhandledException += (sender, args) =>
        {
            var exception = args.Exception;

            if (exception.StackTrace is null)
            {
                exception = _lastFirstChanceException;
            }

            UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(exception, true));
        };
#endif
    }
}
