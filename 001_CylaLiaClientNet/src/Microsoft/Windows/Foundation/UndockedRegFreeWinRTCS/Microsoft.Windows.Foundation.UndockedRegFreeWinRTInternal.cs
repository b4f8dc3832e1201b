/*
 * Declares a P/Invoke binding to a native Windows App Runtime export, bound by its exact name with
 * Unicode strings, returning an Int32.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    internal static class NativeMethods
    {
        // Import native method "WindowsAppRuntime_EnsureIsLoaded" from Microsoft.WindowsAppRuntime.dll
        [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        internal static extern Int32 WindowsAppRuntime_EnsureIsLoaded();
    }
}
