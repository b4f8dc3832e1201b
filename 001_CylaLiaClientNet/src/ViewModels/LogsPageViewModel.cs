/*
 * Backs the log viewer. LoadLogFiles lists the *.log files in CTLogManager's logs folder, newest
 * first by creation time, as CTLogFile entries. The user can share the selected file, upload it to
 * the server or delete every log file. LogFiles stays null until LoadLogFiles has run, and
 * DeleteAll clears that collection afterwards, so loading must come first.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using NLog;

using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

using CylaLia.Client.Net.Logs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.Settings;

namespace CylaLia.Client.Net.ViewModels
{
    internal class LogsPageViewModel : INotifyPropertyChanged
    {
        #region Props

        /// <summary>
        /// Resolved from Splat in the constructor and used for all error and info dialogs on this
        /// page.
        /// </summary>
        private CylaLia.Client.Net.Dialogs.IMessage MessageDialog { get; set; }

        private ObservableCollection<CTLogFile> _logFiles;
        public ObservableCollection<CTLogFile> LogFiles
        {
            get => _logFiles;
            set { _logFiles = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LogFiles")); }
        }

        private CTLogFile _selectedLogFile;
        public CTLogFile SelectedLogFile
        {
            get => _selectedLogFile;
            set { _selectedLogFile = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedLogFile")); }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand DeleteAllCommand { get { return new AsyncRelayCommand(DeleteAll); } }

        public ICommand ShareLogCommand { get { return new Command(ShareLog); } }
        public ICommand SendCommand { get { return new AsyncRelayCommand(SendToServer); } }

        public ICommand CancelCommand { get { return new Command(Cancel); } }

        /// <summary>
        /// Does nothing when no file is selected. Otherwise it uploads the file to the
        /// "api/log/savelog" endpoint and shows the server's response content in an info dialog.
        /// </summary>
        private async Task SendToServer()
        {
            if (SelectedLogFile == null)
            {
                return;
            }

            string logFilePath = SelectedLogFile.FilePath;
            var conn = Splat.Locator.Current.GetService<CylaLia.Client.Net.Models.ServerConnection>();

            var result = conn.UploadFile("api/log/savelog", logFilePath);

            await MessageDialog.ShowMessageWindow("Info", result.ResponseContent, "OK");
        }

        public LogsPageViewModel()
        {
            MessageDialog = Splat.Locator.Current.GetService<CylaLia.Client.Net.Dialogs.IMessage>();
        }
        private async void Cancel()
        {
            await SettingsCommands.Cancel();
        }

        /// <summary>
        /// Deletes every *.log file in the logs folder, including files not shown in the list, and
        /// then empties LogFiles. If the folder is missing, an error dialog is shown and nothing is
        /// deleted.
        /// </summary>
        private async Task DeleteAll()
        {

            string logsFolder = CTLogManager.Manager.LogsFolder;
            if (!Directory.Exists(logsFolder))
            {
                await MessageDialog.ShowMessageWindow("Error", string.Format("Logs directory does not exist {0}", logsFolder), "OK");
                return;
            }

            DirectoryInfo logsFolderInfo = new DirectoryInfo(logsFolder);
            var files = logsFolderInfo.GetFiles("*.log")
                                        .OrderByDescending(p => p.CreationTime)
                                        .ToArray();

            foreach (FileInfo file in files)
            {
                File.Delete(file.ToString());
            }

            LogFiles.Clear();
        }

        /// <summary>
        /// Opens the platform share sheet for the selected file; with no selection it returns
        /// without doing anything.
        /// </summary>
        private async void ShareLog()
        {
            if (SelectedLogFile == null)
            {
                return;
            }

            string logFilePath = SelectedLogFile.FilePath;

            await Share.RequestAsync(new ShareFileRequest
            {
                Title = "Share log file",
                File = new ShareFile(logFilePath)
            });
        }

        /// <summary>
        /// A new empty collection is assigned before the folder check, so a missing folder leaves
        /// the view with an empty list plus an error dialog. Each entry keeps the file's path for
        /// sharing and uploading, and its bare name for display.
        /// </summary>
        public async Task LoadLogFiles()
        {
            LogFiles = new ObservableCollection<CTLogFile>();
            string logsFolder = CTLogManager.Manager.LogsFolder;

            if (!Directory.Exists(logsFolder))
            {

                await MessageDialog.ShowMessageWindow("Error", string.Format("Logs directory does not exist {0}", logsFolder), "OK");
                return;
            }

            DirectoryInfo logsFolderInfo = new DirectoryInfo(logsFolder);
            var files = logsFolderInfo.GetFiles("*.log")
                                        .OrderByDescending(p => p.CreationTime)
                                        .ToArray();
            foreach (FileInfo file in files)
            {
                var f = new CTLogFile();
                f.FilePath = file.ToString();
                f.DisplayName = file.Name;
                LogFiles.Add(f);
            }
        }
    }
}
