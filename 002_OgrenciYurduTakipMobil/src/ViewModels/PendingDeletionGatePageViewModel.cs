using System.Windows.Input;
using OgrenciYurduTakipMobil.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace OgrenciYurduTakipMobil.ViewModels
{
    /// <summary>
    /// Shown while a deletion is pending. It offers cancel or accept and displays the countdown
    /// toward EffectiveAt.
    /// </summary>
    public class PendingDeletionGatePageViewModel : BaseViewModel
    {
        private readonly AccountDeletionApiService _apiService;
        private readonly UserSessionService _sessionService;
        private readonly FcmRegistrationService _fcmRegistrationService;
        private readonly IServiceProvider _serviceProvider;

        private DateTime? _effectiveAt;
        private string _countdownText;
        private string _effectiveAtText;
        /// <summary>
        /// This is a dispatcher timer, so its ticks run on the dispatcher's thread and can set the
        /// bound text properties directly.
        /// </summary>
        private IDispatcherTimer _timer;

        /// <summary>
        /// Setting this does not refresh CountdownText or EffectiveAtText. Those two are separate
        /// properties.
        /// </summary>
        public DateTime? EffectiveAt
        {
            get => _effectiveAt;
            set => SetProperty(ref _effectiveAt, value);
        }

        public string CountdownText
        {
            get => _countdownText;
            set => SetProperty(ref _countdownText, value);
        }

        public string EffectiveAtText
        {
            get => _effectiveAtText;
            set => SetProperty(ref _effectiveAtText, value);
        }

        public ICommand CancelDeletionCommand { get; }
        public ICommand AcceptDeletionCommand { get; }
    }
}
