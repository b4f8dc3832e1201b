using NLog;
using OpenTelemetry;
using System.Diagnostics;
using System.Linq;

namespace CylaLia.Client.Net.Logs
{
    /// <summary>
    /// Writes each finished span as one line to the "TraceLogger", which CTLogManager sends to
    /// the daily _trace.log file.
    /// </summary>
    public class LogFileActivityExporter : BaseExporter<Activity>
    {
        private static Logger traceLog = LogManager.GetLogger("TraceLogger");

        public override ExportResult Export(in Batch<Activity> batch)
        {
            foreach (var activity in batch)
            {
                var tags = string.Join(", ", activity.TagObjects.Select(t => $"{t.Key}={t.Value}"));
                traceLog.Trace($"{activity.StartTimeUtc:O} {activity.DisplayName} {activity.Duration.TotalMilliseconds:0}ms TraceId={activity.TraceId} SpanId={activity.SpanId} ParentSpanId={activity.ParentSpanId} Status={activity.Status} [{tags}]");
            }
            return ExportResult.Success;
        }
    }
}
