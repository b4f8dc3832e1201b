using System.Diagnostics;
using Microsoft.Maui.Accessibility;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public partial class BaseViewModel
    {
        public enum BannerSeverity { Success, Error }

        private string? _title;
        private bool _isLoading;
        private string? _bannerText;
        private BannerSeverity _bannerKind;

        public string? Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// The inline banner at the top of the page: the last success or error shown, until the next.
        /// </summary>
        public string? BannerText
        {
            get => _bannerText;
            private set
            {
                if (SetProperty(ref _bannerText, value))
                    OnPropertyChanged(nameof(HasBanner));
            }
        }

        public bool HasBanner => !string.IsNullOrWhiteSpace(BannerText);

        public BannerSeverity BannerKind
        {
            get => _bannerKind;
            private set => SetProperty(ref _bannerKind, value);
        }

        /// <summary>
        /// Shows the text in the banner and asks the page to scroll up to it.
        /// </summary>
        protected void ShowInlineBanner(string? text, BannerSeverity severity)
        {
            BannerKind = severity;
            BannerText = text;
            ScrollToTopRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the work, with IsBusy set while it runs when showBusy is true. An exception ends the
        /// work and is shown in the banner as an error, unless silent.
        /// </summary>
        protected async Task RunSafeAsync(Func<Task> work, bool silent = false, bool showBusy = false)
        {
            if (showBusy)
                IsBusy = true;
            try
            {
                await work();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[RunSafeAsync] " + ex);
                if (!silent)
                    ShowInlineBanner(ex.Message, BannerSeverity.Error);
            }
            finally
            {
                if (showBusy)
                    IsBusy = false;
            }
        }

        /// <summary>
        /// Reads the text out through the screen reader. The class name only marks the kind of
        /// message (for example an error); the screen reader has no styles.
        /// </summary>
        protected void Announce(string? text, string? cssClass = null)
        {
            if (!string.IsNullOrWhiteSpace(text))
                SemanticScreenReader.Default.Announce(text);
        }
    }
}
