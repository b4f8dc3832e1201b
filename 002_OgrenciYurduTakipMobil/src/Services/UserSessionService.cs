using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;

namespace OgrenciYurduTakipMobil.Services;

/// <summary>
/// Giriş olduktan sonra oturum bilgileri bu servisten okunur.
/// </summary>
public class UserSessionService
{
    /// <summary>
    /// Keys include the user id, so consent and prompt flags on a shared device stay separate per
    /// account. Before login, UserId is 0, so the key read is kvkk_accepted_0.
    /// </summary>
    private const string KvkkAcceptedKeyFormat = "kvkk_accepted_{0}";
    private const string NotificationPromptShownKeyFormat = "notif_prompt_shown_{0}";
    /// <summary>Remember-me keeps the session under these keys until logout.</summary>
    private const string SessionUserIdKey = "session_user_id";
    private const string SessionFullNameKey = "session_full_name";
    private const string SessionRoleKey = "session_role";
    private const string SessionTokenKey = "session_token";

    private int _userId;
    private string? _fullName;
    private string? _role;
    private string? _token;

    public int UserId
    {
        get => _userId;
        set => _userId = value;
    }

    public string? FullName
    {
        get => _fullName;
        set => _fullName = value;
    }

    public string? Role
    {
        get => _role;
        set => _role = value;
    }

    public string? Token
    {
        get => _token;
        set => _token = value;
    }

    /// <summary>
    /// Needs both a non-blank token and a positive user id. A token with user id 0 still counts as
    /// logged out.
    /// </summary>
    public bool IsLoggedIn => !string.IsNullOrWhiteSpace(Token) && UserId > 0;

    /// <summary>Girişten sonra oturumu doldurur; beni hatırla seçiliyse bir sonraki açılış için saklar.</summary>
    public void SetSession(int userId, string fullName, string role, string token, bool rememberMe)
    {
        (UserId, FullName, Role, Token) = (userId, fullName, role, token);
        if (!rememberMe)
        {
            ForgetSession();
            return;
        }
        Preferences.Default.Set(SessionUserIdKey, userId);
        Preferences.Default.Set(SessionFullNameKey, fullName);
        Preferences.Default.Set(SessionRoleKey, role);
        Preferences.Default.Set(SessionTokenKey, token);
    }

    /// <summary>Hatırlanan oturumu geri yükler; yoksa false döner.</summary>
    public bool RestoreSession()
    {
        (UserId, FullName, Role, Token) = (Preferences.Default.Get(SessionUserIdKey, 0), Preferences.Default.Get<string?>(SessionFullNameKey, null),
            Preferences.Default.Get<string?>(SessionRoleKey, null), Preferences.Default.Get<string?>(SessionTokenKey, null));
        return IsLoggedIn;
    }

    /// <summary>Oturumu kapatır: kullanıcı ve token bilgileri, hatırlanan oturum da, silinir.</summary>
    public Task LogoutAsync()
    {
        UserId = 0;
        FullName = null;
        Role = null;
        Token = null;
        ForgetSession();
        return Task.CompletedTask;
    }

    private static void ForgetSession()
    {
        foreach (var key in new[] { SessionUserIdKey, SessionFullNameKey, SessionRoleKey, SessionTokenKey })
            Preferences.Default.Remove(key);
    }

    /// <summary>KVKK aydınlatma metni bu cihazda bu kullanıcı tarafından okundu mı — sunucuya
    /// her açılışta bakmak yerine yalnız bu bayrağa bakılıyor.</summary>
    public bool HasLocalKvkkConsent => Preferences.Default.Get(string.Format(KvkkAcceptedKeyFormat, UserId), false);

    /// <summary>Bildirim izin diyaloğu bu kullanıcı için daha önce gösterildi mi — ilk
    /// başarılı girişin ardından bir kez sorulsun diye.</summary>
    public bool WasNotificationPromptShown => Preferences.Default.Get(string.Format(NotificationPromptShownKeyFormat, UserId), false);
}
