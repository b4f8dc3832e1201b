/*
 * Sets up OpenTelemetry tracing for the WMS Client source and adds shared tags to spans.
 * SetupTelemetry reads WMSSettings from the Splat locator, so it must run after those settings are
 * registered; spans from TelemetrySourceName then reach the log file exporter and, when an
 * endpoint is configured, an OTLP exporter.
 */
using System.Diagnostics;
using Castle.Core.Logging;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using CylaLia.Client.Net.Settings;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;
using Splat;
using System;
using CylaLia.Client.Net.Models;

namespace CylaLia.Client.Net.Logs
{
    public static class TelemetryManager
    {
        public static string TelemetrySourceName = "WMS Client";

        public static void SetupTelemetry()
        {
            var settings = Locator.Current.GetService<WMSSettings>();

            // Without registered settings this method builds no tracer provider.
            if (settings is null)
                return;

            // Spans always go to the trace log; the OTLP endpoint below is optional.
            var tracerBuilder = Sdk.CreateTracerProviderBuilder()
                .AddSource(TelemetrySourceName)
                .AddLogFileActivityExporter()
                .SetResourceBuilder(ResourceBuilder.CreateDefault()
                    .AddService(TelemetrySourceName, WMSSettings.GetClientVersion(), null, true));

            if (!string.IsNullOrEmpty(settings.OpenTelemetryEndpointAddress))
            {
                tracerBuilder = tracerBuilder.AddOtlpExporter(opt =>
                {
                    // An endpoint that is not a valid absolute URI makes the Uri constructor
                    // throw.
                    opt.Endpoint = new Uri(settings.OpenTelemetryEndpointAddress);

                });
            }

            tracerBuilder.Build();

        }

        public static void SetActivityTags(Activity activity)
        {
            // The null-conditional calls cover StartActivity returning null when nothing listens
            // to the source.
            activity?.SetTag("HasToken", ServerConnectionHeaders.Instance.Token is not null);
            activity?.SetTag("ClientType", ServerConnectionHeaders.Instance.ClientType.ToString());
            activity?.SetTag("ClientVersion", WMSSettings.GetClientVersion());
            var workflowTitleData = Locator.Current.GetService<Factory.Mappers.WorkflowTitleData>();
            // The Workflow tag is set only when WorkflowTitleData is registered in the locator.
            if (workflowTitleData is not null)
            {
                activity?.SetTag("Workflow", workflowTitleData.Title); ;
            }
        }
    }
}
