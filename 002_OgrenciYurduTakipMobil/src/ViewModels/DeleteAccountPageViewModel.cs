using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Text.Json;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels
{
    /// <summary>
    /// A three-step deletion flow: Reason, then Email, then Code.
    /// </summary>
    public class DeleteAccountPageViewModel : BaseViewModel
    {
        private readonly AccountDeletionApiService _apiService;
        private readonly UserSessionService _sessionService;
        private readonly FcmRegistrationService _fcmRegistrationService;
        private readonly IServiceProvider _serviceProvider;

        private DeleteAccountStep _currentStep = DeleteAccountStep.Reason;
        private int _selectedReasonValue;
        private string _email;
        private string _code;
        private string _attemptsRemainingText;
        private string _codeCountdownText;
        private DateTime? _codeExpiresAt;
        private IDispatcherTimer _countdownTimer;

        public DeleteAccountStep CurrentStep
        {
            get => _currentStep;
            set
            {
                // This writes and notifies unconditionally. The three Is*Step flags and
                // StepIndicatorText are all derived from CurrentStep, so each one is re-announced
                // with it.
                _currentStep = value;
                OnPropertyChanged(nameof(CurrentStep));
                OnPropertyChanged(nameof(IsReasonStep));
                OnPropertyChanged(nameof(IsEmailStep));
                OnPropertyChanged(nameof(IsCodeStep));
                OnPropertyChanged(nameof(StepIndicatorText));
            }
        }

        public bool IsReasonStep => CurrentStep == DeleteAccountStep.Reason;
        public bool IsEmailStep => CurrentStep == DeleteAccountStep.Email;
        public bool IsCodeStep => CurrentStep == DeleteAccountStep.Code;

        /// <summary>
        /// Any value outside the three steps shows an empty indicator.
        /// </summary>
        public string StepIndicatorText => CurrentStep switch
        {
            DeleteAccountStep.Reason => "Neden?",
            DeleteAccountStep.Email => "Doğrulama Geçişi",
            DeleteAccountStep.Code => "Son Adım",
            _ => string.Empty
        };

        public ObservableCollection<DeleteReasonOptionViewModel> ReasonOptions { get; }

        public int SelectedReasonValue
        {
            get => _selectedReasonValue;
            set => SetProperty(ref _selectedReasonValue, value);
        }

        public string Email
        {
            get => _email;
            // Surrounding spaces are trimmed before storing, so " 123 " is kept as "123". Null
            // stays null.
            set => SetProperty(ref _email, value?.Trim());
        }

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value?.Trim());
        }

        public string AttemptsRemainingText
        {
            get => _attemptsRemainingText;
            set
            {
                // HasAttemptsText is re-announced only when the text actually changes.
                if (SetProperty(ref _attemptsRemainingText, value))
                    OnPropertyChanged(nameof(HasAttemptsText));
            }
        }

        public bool HasAttemptsText => !string.IsNullOrWhiteSpace(AttemptsRemainingText);

        public string CodeCountdownText
        {
            get => _codeCountdownText;
            set => SetProperty(ref _codeCountdownText, value);
        }

        public ICommand SelectReasonCommand { get; }
        public ICommand GoToEmailStepCommand { get; }
        public ICommand BackToReasonCommand { get; }
        public ICommand SendCodeCommand { get; }
        public ICommand BackToEmailCommand { get; }
        public ICommand VerifyCodeCommand { get; }
        public ICommand AbortCommand { get; }
    }

    /// <summary>
    /// One reason option. Value and Label are fixed for the option's lifetime, and only IsSelected
    /// changes.
    /// </summary>
    public class DeleteReasonOptionViewModel : Models.BaseNotifyModel
    {
        private readonly int _value;
        private readonly string _label;
        private bool _isSelected;

        public int Value => _value;
        public string Label => _label;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
