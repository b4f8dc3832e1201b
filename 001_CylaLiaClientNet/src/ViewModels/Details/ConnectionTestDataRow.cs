/*
 * Drives one connection check chosen by CurrentTemplate: a server reachability test, a repeating
 * ping, or a download speed test. The ping and download tests each run on a dedicated thread
 * started by their Start command. They are stopped through a CancellationTokenSource that is
 * replaced on every start, so the Stop command cancels the run in progress. Results go into
 * bindable properties whose setters raise PropertyChanged, including from those background
 * threads. Each of the three tests first validates the server address read from ServerConnection
 * in the constructor, and writes the validation message into its own result property when the
 * check fails.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Settings;
using Microsoft.Maui.Controls;
using Splat;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public class ConnectionTestDataRow : INotifyPropertyChanged
    {
        private string _connectionSpeed;
        private string _connectionStatus;
        private ConnectionTestTemplateEnum _currentTemplate;
        private string _pingStatus;

        private Thread _pingThread;
        /// <summary>
        /// Created up front so that StopTestPing before any start cancels an unused source instead
        /// of hitting null. StartTestPing replaces it, so that earlier cancel does not affect the
        /// next run.
        /// </summary>
        private CancellationTokenSource s_ctsPing = new CancellationTokenSource();

        private Thread _downloadThread;
        private CancellationTokenSource s_ctsDownload = new CancellationTokenSource();

        private string _serverAddress;
        private ServerConnection _serverConnection;
        private bool _showIndicator;
        private bool _taskRunning;
        private double _downloadProgress;

        public ConnectionTestDataRow(ConnectionTestTemplateEnum template)
        {
            this.CurrentTemplate = template;
            this.ShowIndicator = false;
            _serverConnection = Locator.Current.GetService<ServerConnection>();
            // Copied once here; later changes to the connection's address are not seen by this
            // row's tests.
            _serverAddress = _serverConnection.ServerAddress;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter in this class raises PropertyChanged with its property name on every
        /// assignment, even when the value is unchanged, on whatever thread makes the assignment.
        /// </summary>
        public string ConnectionSpeed
        {
            get { return _connectionSpeed; }
            set
            {
                _connectionSpeed = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ConnectionSpeed"));
                }
            }
        }
        public double DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                _downloadProgress = value;
                if(this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DownloadProgress"));
                }
            }
        }
        public string ConnectionStatus
        {
            get { return _connectionStatus; }
            set
            {
                _connectionStatus = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ConnectionStatus"));
                }
            }
        }

        public ConnectionTestTemplateEnum CurrentTemplate
        {
            get { return _currentTemplate; }
            set
            {
                _currentTemplate = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("CurrentTemplate"));
                }
            }
        }

        public string PingStatus
        {
            get { return _pingStatus; }
            set
            {
                _pingStatus = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PingStatus"));
                }
            }
        }

        public bool ShowIndicator
        {
            get { return _showIndicator; }
            set
            {
                _showIndicator = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ShowIndicator"));
                }
            }
        }


        public ICommand StartTestDownloadCommand
        {
            get { return new Command(TestDownload); }
        }

        public ICommand StopTestDownloadCommand
        {
            get { return new Command(StopTestDownload); }
        }

        public ICommand StartTestPingCommand
        {
            get { return new Command(StartTestPing); }
        }

        public ICommand StopTestPingCommand
        {
            get { return new Command(StopTestPing); }
        }

        public bool TaskRunning
        {
            get
            {
                return _taskRunning;
            }

            set
            {
                _taskRunning = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TaskRunning"));
                }
            }
        }

        public ICommand TestServerCommand
        {
            get { return new Command(TestServer); }
        }

        /// <summary>
        /// Cancelling only requests a stop; the running ping loop or download sees it at its next
        /// token check.
        /// </summary>
        public void StopTestPing()
        {
            s_ctsPing.Cancel();
        }

        public void StopTestDownload()
        {
            s_ctsDownload.Cancel();
        }

        private async Task DownloadFile(ServerConnection connection, object obj)
        {
            // Thread start parameters arrive as object, so the token is unboxed here. The row
            // itself is passed along to TestDownloadFileSpeed, and the returned text becomes
            // ConnectionSpeed.
            CancellationToken token = (CancellationToken)obj;
            ConnectionSpeed = await connection.TestDownloadFileSpeed(token, this);
        }

        private void SendPings(string serverAddress, object obj)
        {
            Ping pingSender = new Ping();
            PingReply reply;
            CancellationToken token = (CancellationToken)obj;
            Uri serverUri = new Uri(serverAddress);
            string host = serverUri.GetComponents(UriComponents.Host, UriFormat.UriEscaped);

            int totalSent = 0;
            int totalReceived = 0;
            int totalLost = 0;
            // Start values that any real round-trip time replaces. They stay visible in PingStatus
            // until a reply arrives, and they remain if every Send throws.
            long min = 99999;
            long max = -99999;
            long avg = 0;
            long sum = 0;

            // Cancellation is checked only at the top of the loop, so a stop takes effect after
            // the current ping and the 500 ms pause.
            while(!token.IsCancellationRequested)
            {
                try
                {
                    totalSent++;
                    reply = pingSender.Send(host);
                    // Every returned reply adds its round-trip time to sum and can move min and
                    // max, whatever its status; a reply that is not Success counts as neither
                    // received nor lost.
                    sum += reply.RoundtripTime;
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        totalReceived++;
                    }
                    if (reply.RoundtripTime < min)
                        min = reply.RoundtripTime;
                    if (reply.RoundtripTime > max)
                        max = reply.RoundtripTime;
                }
                catch
                {
                    // Only a Send that throws counts as lost.
                    totalLost++;
                }
                if (totalReceived != 0)
                {
                    // This is integer division: Success replies of 10 ms and 25 ms give sum 35 and
                    // received 2, so the average is 17 ms.
                    avg = sum / totalReceived;
                }
                PingStatus = $"Packets: Sent = {totalSent}, Received = {totalReceived}, Lost = {totalLost} \n Minimum = {min}ms, Maximum = {max}ms, Average = {avg}ms";
                Thread.Sleep(500);
            }
        }

        private void TestDownload(object obj)
        {
            var validationMessage = string.Empty;
            if (!SettingsManager.IsServerAddressValid(_serverAddress, out validationMessage))
            {
                ConnectionSpeed = validationMessage;
                return;
            }

            // While a download thread is alive, further starts do nothing, so only one download
            // runs per row and its progress is not reset mid-run.
            if (_downloadThread == null || !_downloadThread.IsAlive)
            {
                ShowIndicator = true;
                DownloadProgress = 0.0;
                // The thread waits for the download, so IsAlive stays true until it ends.
                _downloadThread = new Thread(token =>
                {
                    DownloadFile(_serverConnection, token).Wait();
                    ShowIndicator = false;
                });
                // The new source is created before Start, so the thread receives its token and
                // StopTestDownload cancels this run rather than an older one.
                s_ctsDownload = new CancellationTokenSource();

                _downloadThread.Start(s_ctsDownload.Token);


            }

        }
        private void StartTestPing(object obj)
        {
            var validationMessage = string.Empty;
            if (!SettingsManager.IsServerAddressValid(_serverAddress, out validationMessage))
            {
                PingStatus = validationMessage;
                return;
            }

            // Same one-thread guard as the download: while a ping loop runs, a second start is
            // ignored and the counters keep going.
            if (_pingThread == null || !_pingThread.IsAlive)
            {
                _pingThread = new Thread(token =>
                {
                    SendPings(_serverAddress, token);
                });

                s_ctsPing = new CancellationTokenSource();

                _pingThread.Start(s_ctsPing.Token);

            }
        }
        /// <summary>
        /// Runs synchronously inside the command's Execute, waiting on CheckServerAddress with a
        /// 15-second timeout, and reports "OK" or the returned error in ConnectionStatus.
        /// </summary>
        private void TestServer(object parameter)
        {
            string errorMessage;
            if (!SettingsManager.IsServerAddressValid(_serverAddress, out errorMessage))
            {
                ConnectionStatus = errorMessage;
                return;
            }
            TimeSpan timeout = TimeSpan.FromSeconds(15);
            if (_serverConnection.CheckServerAddress(out errorMessage, timeout))
            {
                ConnectionStatus = "OK";
            }
            else
            {
                ConnectionStatus = errorMessage;
            }
        }
    }
}
