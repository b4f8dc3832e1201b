/*
 * Shows the gate a user reaches at login when their account deletion is verified and waiting: the
 * time it takes effect and a live countdown to it. The constructor creates a one-second timer and
 * starts it only once EffectiveAt is known, fetching it from the server if nothing has set it yet.
 * Cancelling asks the server to cancel and, on success, opens the role's shell. Accepting logs
 * out. Both stop the timer before leaving.
 */
using System.Globalization;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public class PendingDeletionGatePageViewModel : BaseViewModel
    {
        private readonly AccountDeletionApiService _apiService;
        private readonly UserSessionService _sessionService;
        private readonly FcmRegistrationService _fcmRegistrationService;
        private readonly IServiceProvider _serviceProvider;

        private DateTime? _effectiveAt;
        private string _countdownText;
        private string _effectiveAtText;
        private IDispatcherTimer _timer;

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

        public PendingDeletionGatePageViewModel(AccountDeletionApiService apiService, UserSessionService sessionService,
            FcmRegistrationService fcmRegistrationService, IServiceProvider serviceProvider)
        {
            _apiService = apiService;
            _sessionService = sessionService;
            _fcmRegistrationService = fcmRegistrationService;
            _serviceProvider = serviceProvider;
            Title = "Hesap silme talebi";

            // Cancelling keeps the account: the student home opens.
            CancelDeletionCommand = new Command(async () => await RunSafeAsync(async () =>
            {
                var result = await _apiService.CancelAsync();
                if (!result.Success)
                {
                    // A refused cancel keeps the gate, its timer and the session as they are.
                    ShowInlineBanner(result.Message, BannerSeverity.Error);
                    return;
                }
                _timer?.Stop();
                // The shell is chosen from the role stored in the session, through the same
                // ShellFor used at login.
                Application.Current!.Windows[0].Page = LoginPageViewModel.ShellFor(_sessionService.Role, _serviceProvider);
            }, showBusy: true));
            // Accepting lets the deletion run at EffectiveAt: the session ends here.
            AcceptDeletionCommand = new Command(async () =>
            {
                _timer?.Stop();
                await LoginPageViewModel.LogoutAsync(_serviceProvider);
            });

            _timer = Application.Current!.Dispatcher.CreateTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += (_, _) => Tick();
            _ = RunSafeAsync(async () =>
            {
                // ??= keeps a value already assigned and asks the server only when EffectiveAt is
                // still null.
                EffectiveAt ??= (await _apiService.GetStatusAsync()).EffectiveAt;
                // Ticks once before starting, so both texts appear without waiting a second.
                Tick();
                _timer.Start();
            });
        }

        private void Tick()
        {
            // With no effective time the texts are left untouched.
            if (EffectiveAt is not { } at)
                return;
            // The remaining time is measured against AppTime.Local on every tick.
            var left = at - AppTime.Local;
            // The date text is rebuilt on every tick with the tr-TR month names.
            EffectiveAtText = at.ToString("d MMMM yyyy HH:mm", CultureInfo.GetCultureInfo("tr-TR"));
            // For example, 2 days, 3 h, 4 min and 5 s left shows "2 gün 03:04:05", where hh holds
            // only the hours within the day. Once the time has passed, a fixed message replaces
            // the countdown.
            CountdownText = left > TimeSpan.Zero ? $"{left.Days} gün {left:hh\\:mm\\:ss}" : "Hesabın silinmek üzere.";
        }
    }
}
