using System;
using System.Text;

namespace CylaLia.Client.Net.General
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Type, message and stack trace of the exception and of each inner exception, outermost
        /// first.
        /// </summary>
        public static string ToFullString(this Exception exception)
        {
            var text = new StringBuilder();
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                if (text.Length > 0)
                {
                    text.AppendLine("--- Inner exception ---");
                }
                text.AppendLine($"{ex.GetType().FullName}: {ex.Message}");
                text.AppendLine(ex.StackTrace);
            }
            return text.ToString();
        }
    }
}
