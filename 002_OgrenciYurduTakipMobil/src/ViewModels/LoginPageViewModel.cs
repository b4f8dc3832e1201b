/*
 * Backs the login page: the credentials, remember-me, password visibility, a language menu, and a
 * public student count under the form. LoginAsync checks the fields, signs in through
 * AuthApiService, stores the session, registers the push token, and replaces the window's root
 * page with either the pending-deletion gate or the shell for the user's role. The static ShellFor
 * and LogoutAsync are shared with the other view models in this document to move between the
 * signed-in shell and LoginPage.
 */
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.Views.Admin;
using OgrenciYurduTakipMobil.Views.Deletion;
using OgrenciYurduTakipMobil.Views.Student.MyProfile;
using Microsoft.Extensions.DependencyInjection;
using System.Globalization;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        private readonly AuthApiService _authApiService;
        private readonly UserSessionService _sessionService;
        private readonly IServiceProvider _serviceProvider;
        private readonly FcmRegistrationService _fcmRegistrationService;
        private readonly AccountDeletionApiService _accountDeletionApiService;
        private readonly PublicStatsApiService _publicStatsApiService;

        private string _username;
        private string _password;
        private string _message;
        private bool _rememberMe;
        private bool _isPasswordVisible;
        private bool _isLanguageMenuOpen;
        private string _studentCountText;
        /// <summary>
        /// Stays null until the stats call returns a count, and stays null if that call fails or
        /// returns nothing; while it is null no count text is shown.
        /// </summary>
        private int? _studentCount;

        // 🔥 COMMAND'LARI FIELD OLARAK SAKLA (her erişimde yeni command yaratmamak için)
        private readonly ICommand _loginCommandInstance;
        private readonly ICommand _togglePasswordCommandInstance;
        private readonly ICommand _toggleLanguageMenuInstance;
        private readonly ICommand _selectLanguageInstance;
        private readonly ICommand _toggleRememberMeInstance;

        public LoginPageViewModel(AuthApiService authApiService, UserSessionService sessionService, IServiceProvider serviceProvider,
            FcmRegistrationService fcmRegistrationService, AccountDeletionApiService accountDeletionApiService, PublicStatsApiService publicStatsApiService)
        {
            _authApiService = authApiService;
            _sessionService = sessionService;
            _serviceProvider = serviceProvider;
            _fcmRegistrationService = fcmRegistrationService;
            _accountDeletionApiService = accountDeletionApiService;
            _publicStatsApiService = publicStatsApiService;

            _loginCommandInstance = new Command(async () => await LoginAsync());
            _togglePasswordCommandInstance = new Command(() => IsPasswordVisible = !IsPasswordVisible);
            _toggleLanguageMenuInstance = new Command(() => IsLanguageMenuOpen = !IsLanguageMenuOpen);
            _selectLanguageInstance = new Command<string>(SelectLanguage);
            _toggleRememberMeInstance = new Command(() => RememberMe = !RememberMe);

            // Started from the constructor and not awaited, with silent set, so the page opens at
            // once and the count appears whenever it arrives.
            _ = RunSafeAsync(async () =>
            {
                // A null response leaves the count null through ?. instead of throwing.
                _studentCount = (await _publicStatsApiService.GetStudentCountAsync())?.Count;
                ShowStudentCount();
            }, silent: true);
        }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string Message
        {
            get => _message;
            set
            {
                if (SetProperty(ref _message, value))
                {
                    OnPropertyChanged(nameof(HasMessage));
                }
            }
        }

        public bool HasMessage => !string.IsNullOrWhiteSpace(Message);

        public bool RememberMe
        {
            get => _rememberMe;
            set => SetProperty(ref _rememberMe, value);
        }

        public bool IsPasswordVisible
        {
            get => _isPasswordVisible;
            set
            {
                // Raises all three properties on every set, because the hidden flag and the icon
                // are both derived from this one.
                _isPasswordVisible = value;
                OnPropertyChanged(nameof(IsPasswordVisible));
                OnPropertyChanged(nameof(IsPasswordHidden));
                OnPropertyChanged(nameof(EyeIcon));
            }
        }

        public bool IsPasswordHidden => !IsPasswordVisible;

        /// <summary>
        /// The icon glyph follows the visibility flag, so it is re-announced from the setter.
        /// </summary>
        public string EyeIcon => IsPasswordVisible ? "\uf070" : "\uf06e";

        public bool IsLanguageMenuOpen
        {
            get => _isLanguageMenuOpen;
            set => SetProperty(ref _isLanguageMenuOpen, value);
        }

        public string StudentCountText
        {
            get => _studentCountText;
            set => SetProperty(ref _studentCountText, value);
        }

        /// <summary>
        /// The code is upper-cased with the invariant culture, so "tr" always shows as "TR";
        /// Turkish casing would map the letter i to a dotted capital İ.
        /// </summary>
        public string CurrentLanguageCode => LocalizationService.CurrentLanguage.ToUpper(CultureInfo.InvariantCulture);

        // 🔥 COMMAND'LAR ARTIK 1 KERE YARATILIYOR, HER ERİŞİMDE AYNI INSTANCE
        public ICommand LoginCommand => _loginCommandInstance;
        public ICommand TogglePasswordVisibilityCommand => _togglePasswordCommandInstance;
        public ICommand ToggleLanguageMenuCommand => _toggleLanguageMenuInstance;
        public ICommand SelectLanguageCommand => _selectLanguageInstance;
        public ICommand ToggleRememberMeCommand => _toggleRememberMeInstance;

        /// <summary>
        /// Where a signed-in user lands: the student home or the admin tab host, each in a
        /// NavigationPage, so its pages push on it.
        /// </summary>
        public static Page ShellFor(string? role, IServiceProvider serviceProvider) => role == "Admin"
            ? new NavigationPage(serviceProvider.GetRequiredService<AdminTabHostPage>())
            : new NavigationPage(serviceProvider.GetRequiredService<StudentHomePage>());

        /// <summary>
        /// Logs out (the push token is removed first, while the session still holds) and shows LoginPage.
        /// </summary>
        public static async Task LogoutAsync(IServiceProvider serviceProvider)
        {
            await serviceProvider.GetRequiredService<FcmRegistrationService>().UnregisterAsync();
            await serviceProvider.GetRequiredService<UserSessionService>().LogoutAsync();
            Application.Current!.Windows[0].Page = serviceProvider.GetRequiredService<LoginPage>();
        }

        /// <summary>
        /// Signs in, stores the session (kept for the next start with remember-me), registers the
        /// push token, then opens the pending-deletion gate or the shell of the user's role.
        /// </summary>
        private async Task LoginAsync()
        {
            // Whitespace-only input counts as empty and never reaches the server.
            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
            {
                Message = LocalizationService.GetString("Login_EmptyFields");
                return;
            }
            // Clears an earlier error before the new attempt.
            Message = null;
            try
            {
                // Only the username is trimmed. The password is sent exactly as typed, spaces
                // included.
                var result = await _authApiService.LoginAsync(Username.Trim(), Password);
                // A null result is the wrong-credentials case. Other failures arrive as
                // exceptions.
                if (result is null)
                {
                    Message = LocalizationService.GetString("Login_WrongCredentials");
                    return;
                }
                // The session is set before the push registration and the deletion status call
                // that follow it.
                _sessionService.SetSession(result.UserId, result.FullName, result.Role, result.Token, RememberMe);
                await _fcmRegistrationService.RegisterAsync();
                // State 2: the deletion is verified and waits for its EffectiveAt.
                var deletion = await _accountDeletionApiService.GetStatusAsync();
                // Replacing the root page drops the login page. Any state other than 2 leads to
                // the role's shell.
                Application.Current!.Windows[0].Page = deletion.State == 2
                    ? _serviceProvider.GetRequiredService<PendingDeletionGatePage>()
                    : ShellFor(result.Role, _serviceProvider);
            }
            catch (Exception ex)
            {
                // Any exception from sign-in, registration or the status call shows its raw
                // message on the form.
                Message = ex.Message;
            }
        }

        private void SelectLanguage(string language)
        {
            // Switches the app language, then closes the menu.
            LocalizationService.SetLanguage(language);
            IsLanguageMenuOpen = false;
            // CurrentLanguageCode is computed, so it must be re-announced after the switch.
            OnPropertyChanged(nameof(CurrentLanguageCode));
            // Rebuilds the count text from the new language's pattern.
            ShowStudentCount();
        }

        private void ShowStudentCount()
        {
            // The localized "Login_StudentCount" pattern gets the count as its first format
            // argument. Nothing is written while the count is unknown.
            if (_studentCount is { } count)
                StudentCountText = string.Format(LocalizationService.GetString("Login_StudentCount"), count);
        }
    }
}
