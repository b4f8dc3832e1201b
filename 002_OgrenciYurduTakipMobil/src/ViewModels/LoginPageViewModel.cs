using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Services;
using System.Globalization;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels
{
    /// <summary>
    /// Sign-in page. It also handles the language menu, remember-me and the password eye toggle.
    /// </summary>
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

        // 🔥 COMMAND'LARI FIELD OLARAK SAKLA (her erişimde yeni command yaratmamak için)
        private readonly ICommand _loginCommandInstance;
        private readonly ICommand _togglePasswordCommandInstance;
        private readonly ICommand _toggleLanguageMenuInstance;
        private readonly ICommand _selectLanguageInstance;
        private readonly ICommand _toggleRememberMeInstance;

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
                // HasMessage is re-announced only when the message actually changes.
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
                // This notifies unconditionally. IsPasswordHidden and EyeIcon are both derived
                // from this flag, so they are re-announced with it.
                _isPasswordVisible = value;
                OnPropertyChanged(nameof(IsPasswordVisible));
                OnPropertyChanged(nameof(IsPasswordHidden));
                OnPropertyChanged(nameof(EyeIcon));
            }
        }

        public bool IsPasswordHidden => !IsPasswordVisible;

        /// <summary>
        /// One glyph is shown while the password is visible and the other while it is hidden.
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
        /// Invariant culture keeps the casing stable under tr-TR, where "i" would otherwise become
        /// "İ". For example, "en" gives "EN". This property raises no change event of its own.
        /// </summary>
        public string CurrentLanguageCode => LocalizationService.CurrentLanguage.ToUpper(CultureInfo.InvariantCulture);

        // 🔥 COMMAND'LAR ARTIK 1 KERE YARATILIYOR, HER ERİŞİMDE AYNI INSTANCE
        public ICommand LoginCommand => _loginCommandInstance;
        public ICommand TogglePasswordVisibilityCommand => _togglePasswordCommandInstance;
        public ICommand ToggleLanguageMenuCommand => _toggleLanguageMenuInstance;
        public ICommand SelectLanguageCommand => _selectLanguageInstance;
        public ICommand ToggleRememberMeCommand => _toggleRememberMeInstance;
    }
}
