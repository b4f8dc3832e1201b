/*
 * Walks the user through a three-step account deletion: pick a reason, enter the e-mail that
 * receives a code, then type the code. CurrentStep selects the visible section through the Is*Step
 * flags and the step caption. After a code is sent, and after each failed check, ShowStatusAsync
 * reads the server status and starts a one-second dispatcher timer that updates the countdown.
 * Every way out of the code step stops that timer through StopCountdown. A correct code logs the
 * user out through LoginPageViewModel.LogoutAsync.
 */
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Text.Json;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public class DeleteAccountPageViewModel : BaseViewModel
    {
        private readonly AccountDeletionApiService _apiService;
        private readonly UserSessionService _sessionService;
        private readonly FcmRegistrationService _fcmRegistrationService;
        private readonly IServiceProvider _serviceProvider;

        private DeleteAccountStep _currentStep = DeleteAccountStep.Reason;
        /// <summary>
        /// Zero means no reason picked. The options use 1 to 4, and the value is sent as Reason.
        /// </summary>
        private int _selectedReasonValue;
        private string _email;
        private string _code;
        private string _attemptsRemainingText;
        private string _codeCountdownText;
        /// <summary>
        /// The code's expiry as reported by the server. A null value is treated as now, so the
        /// countdown reads as expired.
        /// </summary>
        private DateTime? _codeExpiresAt;
        private IDispatcherTimer _countdownTimer;

        public DeleteAccountStep CurrentStep
        {
            get => _currentStep;
            set
            {
                // Assigns and notifies even when the value is the same, and re-announces every
                // property derived from the step.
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
            // Leading and trailing spaces are removed on every write, so the trimmed text is what
            // gets sent.
            set => SetProperty(ref _email, value?.Trim());
        }

        public string Code
        {
            get => _code;
            // The code is trimmed the same way, so pasted whitespace does not make a correct code
            // fail.
            set => SetProperty(ref _code, value?.Trim());
        }

        public string AttemptsRemainingText
        {
            get => _attemptsRemainingText;
            set
            {
                // HasAttemptsText is derived, so it is raised only when the text actually changes.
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

        public DeleteAccountPageViewModel(AccountDeletionApiService apiService, UserSessionService sessionService,
            FcmRegistrationService fcmRegistrationService, IServiceProvider serviceProvider)
        {
            _apiService = apiService;
            _sessionService = sessionService;
            _fcmRegistrationService = fcmRegistrationService;
            _serviceProvider = serviceProvider;
            Title = "Hesabı Sil";
            ReasonOptions =
            [
                new(1, "Yurttan ayrılıyorum"),
                new(2, "Uygulamayı artık kullanmıyorum"),
                new(3, "Kişisel verilerimin silinmesini istiyorum"),
                new(4, "Diğer")
            ];

            SelectReasonCommand = new Command<DeleteReasonOptionViewModel>(option =>
            {
                SelectedReasonValue = option.Value;
                // Marks only the tapped option, so exactly one reason appears selected.
                foreach (var o in ReasonOptions)
                    o.IsSelected = o == option;
            });
            GoToEmailStepCommand = new Command(() =>
            {
                // Leaving the reason step requires a non-zero reason.
                if (SelectedReasonValue == 0)
                    ShowInlineBanner("Bir neden seç.", BannerSeverity.Error);
                else
                    CurrentStep = DeleteAccountStep.Email;
            });
            BackToReasonCommand = new Command(() => CurrentStep = DeleteAccountStep.Reason);
            SendCodeCommand = new Command(async () => await SendCodeAsync());
            BackToEmailCommand = new Command(() =>
            {
                // Stops the timer before leaving the code step, so it does not keep ticking behind
                // the e-mail form.
                StopCountdown();
                CurrentStep = DeleteAccountStep.Email;
            });
            VerifyCodeCommand = new Command(async () => await VerifyCodeAsync());
            AbortCommand = new Command(async () =>
            {
                StopCountdown();
                // Leaves the flow by popping from the navigation of the first window's root page,
                // with the timer already stopped.
                await Application.Current!.Windows[0].Page!.Navigation.PopAsync();
            });
        }

        private async Task SendCodeAsync() => await RunSafeAsync(async () =>
        {
            // A null e-mail is sent as an empty string, and the server decides whether it matches
            // the account.
            var result = await _apiService.StartAsync(new AccountDeletionStartRequestDto { Email = Email ?? string.Empty, Reason = SelectedReasonValue });
            // The server's message is shown for both outcomes, styled by success.
            ShowInlineBanner(result.Message, result.Success ? BannerSeverity.Success : BannerSeverity.Error);
            if (!result.Success)
                return;
            // Clears any earlier code so the code step opens empty.
            Code = null;
            CurrentStep = DeleteAccountStep.Code;
            await ShowStatusAsync();
        }, showBusy: true);

        /// <summary>
        /// A right code logs out to the login page. A wrong one shows the attempts left; when none
        /// are left, or the code expired, the server drops it and the flow goes back to the e-mail.
        /// </summary>
        private async Task VerifyCodeAsync() => await RunSafeAsync(async () =>
        {
            var result = await _apiService.VerifyAsync(new AccountDeletionVerifyRequestDto { Code = Code ?? string.Empty });
            if (result.Success)
            {
                StopCountdown();
                // LogoutAsync replaces the window's page with LoginPage, so nothing from this flow
                // stays reachable.
                await LoginPageViewModel.LogoutAsync(_serviceProvider);
                return;
            }
            ShowInlineBanner(result.Message, BannerSeverity.Error);
            // The fresh status decides whether the code step stays open or the flow drops back to
            // the e-mail step.
            await ShowStatusAsync();
        }, showBusy: true);

        /// <summary>Attempts left and the countdown to the code's expiry, from the server's status.</summary>
        private async Task ShowStatusAsync()
        {
            // The previous timer is stopped before either branch, so two timers never tick at
            // once.
            var status = await _apiService.GetStatusAsync();
            StopCountdown();
            // Only state 1 keeps the code step. Any other state clears the attempts text and
            // returns to the e-mail step.
            if (status.State != 1)
            {
                AttemptsRemainingText = null;
                CurrentStep = DeleteAccountStep.Email;
                return;
            }
            AttemptsRemainingText = $"Kalan deneme hakkı: {status.AttemptsRemaining}";
            _codeExpiresAt = status.CodeExpiresAt;
            // A new timer is created on each call. Its tick reads _codeExpiresAt, which is set
            // just before.
            _countdownTimer = Application.Current!.Dispatcher.CreateTimer();
            _countdownTimer.Interval = TimeSpan.FromSeconds(1);
            _countdownTimer.Tick += (_, _) => UpdateCountdown();
            // Updates once right away so the countdown shows without waiting a second.
            UpdateCountdown();
            _countdownTimer.Start();
        }

        private void UpdateCountdown()
        {
            // For example, an expiry at 10:05:00 with now at 10:03:30 leaves 1.5 minutes, shown as
            // "01:30". The "mm\:ss" format shows only the minutes and seconds parts of the span.
            var left = (_codeExpiresAt ?? AppTime.Local) - AppTime.Local;
            CodeCountdownText = left > TimeSpan.Zero ? $"Kodun geçerlilik süresi: {left:mm\\:ss}" : "Kodun süresi doldu; yeniden kod iste.";
            // Past zero the timer stops itself and the expired message stays on screen.
            if (left <= TimeSpan.Zero)
                _countdownTimer?.Stop();
        }

        private void StopCountdown()
        {
            _countdownTimer?.Stop();
            // Nulling the timer lets the next ShowStatusAsync create a fresh one. Clearing the
            // text hides the countdown.
            _countdownTimer = null;
            CodeCountdownText = null;
        }
    }

    /// <summary>
    /// Represents one reason choice. IsSelected notifies through SetProperty so the view can
    /// highlight the picked option.
    /// </summary>
    public class DeleteReasonOptionViewModel : Models.BaseNotifyModel
    {
        private readonly int _value;
        private readonly string _label;
        private bool _isSelected;

        public DeleteReasonOptionViewModel(int value, string label)
        {
            _value = value;
            _label = label;
        }

        public int Value => _value;
        public string Label => _label;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
