/*
 * Adds a batching processor to a tracer builder that hands finished spans to
 * LogFileActivityExporter; a null builder throws ArgumentNullException.
 */
using System;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Trace;

namespace CylaLia.Client.Net.Logs
{
    public static class LogFileActivityExporterHelperExtensions
    {
        public static TracerProviderBuilder AddLogFileActivityExporter(
        this TracerProviderBuilder builder)
        {
            if (builder is null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            return builder.AddProcessor(new BatchActivityExportProcessor(new LogFileActivityExporter()));
        }
    }
}
