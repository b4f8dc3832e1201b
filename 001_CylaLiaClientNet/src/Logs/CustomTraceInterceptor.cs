/*
 * Wraps each intercepted call in a tracing span named TargetType.Method, for example Foo.Bar,
 * tagged through TelemetryManager.
 */
using Castle.DynamicProxy;
using NLog;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;
using System.Diagnostics;
using CylaLia.Client.Net.Models;
using Exporter = OpenTelemetry.Exporter;

namespace CylaLia.Client.Net.Logs
{
    public class CustomTraceInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            using var activitySource = new ActivitySource(TelemetryManager.TelemetrySourceName);

            var spanName = invocation.TargetType.Name + "." + invocation.Method.Name;

            using var activity = activitySource.StartActivity(spanName, ActivityKind.Internal);

            TelemetryManager.SetActivityTags(activity);

            // The span is disposed after Proceed returns, so it times only the synchronous part of
            // the call.
            invocation.Proceed();
        }

    }
}
