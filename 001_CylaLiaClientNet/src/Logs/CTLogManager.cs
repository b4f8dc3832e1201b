/*
 * Works out a per-user logs folder and configures NLog to write there. The shared instance is
 * created lazily and runs SetLogsFolder in its constructor, so LogsFolder is set before
 * SetupNLogConfig builds two asynchronous daily file targets from it: a general log and a trace
 * log holding only message text.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System;

namespace CylaLia.Client.Net.Logs
{
    internal class CTLogManager
    {
        static CTLogManager _manager { get; set; }

        public static CTLogManager Manager
        {
            get
            {
                // Created on first access; later reads return the same instance.
                if (_manager == null)
                {
                    _manager = new CTLogManager();
                }
                return _manager;
            }
        }

        public CTLogManager()
        {
            SetLogsFolder();
        }
        public string LogsFolder { get; set; }

        public void SetupNLogConfig()
        {
            string fileName = Path.Combine(LogsFolder, "${shortdate}.log");
            string fileNameTrace = Path.Combine(LogsFolder, "${shortdate}_trace.log");
            string layout = "${longdate},${uppercase:${level}}|${logger}|${message} [${callsite}] ${exception:format=toString,Data,StackTrace:maxInnerExceptionLevel=10}";
            string traceLayout = "${message}";

            // Every logger at Info or above goes to the general file, so TraceLogger messages at
            // Info or above appear in both files.
            LogManager.Setup().LoadConfiguration(c =>
            {
                // Writes are queued in the background; once 10000 entries are waiting, new ones
                // are dropped, and the queue is written out in batches of 200.
                c.ForLogger().FilterMinLevel(NLog.LogLevel.Info).WriteTo(
                        new FileTarget("logfile") { FileName = fileName, Layout = layout, KeepFileOpen = false }
                    ).WithAsync(AsyncTargetWrapperOverflowAction.Discard, 10000, 200);
                c.ForLogger("TraceLogger").FilterMinLevel(NLog.LogLevel.Trace).WriteTo(
                       new FileTarget("logfileTrace") { FileName = fileNameTrace, Layout = traceLayout, KeepFileOpen = false }
                   ).WithAsync(AsyncTargetWrapperOverflowAction.Discard, 10000, 200);

            });
        }


        /// <summary>
        /// For example &lt;LocalApplicationData&gt;/CylaLia/WMS Client/Logs.
        /// </summary>
        private void SetLogsFolder()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path = System.IO.Path.Combine(path, "CylaLia");
            path = System.IO.Path.Combine(path, "WMS Client");
            path = System.IO.Path.Combine(path, "Logs");

            LogsFolder = path;
        }
    }
}
