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

    /// <summary>Oturumu kapatır: kullanıcı ve token bilgileri silinir.</summary>
    public Task LogoutAsync()
    {
        UserId = 0;
        FullName = null;
        Role = null;
        Token = null;
        return Task.CompletedTask;
    }

    /// <summary>KVKK aydınlatma metni bu cihazda bu kullanıcı tarafından okundu mı — sunucuya
    /// her açılışta bakmak yerine yalnız bu bayrağa bakılıyor.</summary>
    public bool HasLocalKvkkConsent => Preferences.Default.Get(string.Format(KvkkAcceptedKeyFormat, UserId), false);

    /// <summary>Bildirim izin diyaloğu bu kullanıcı için daha önce gösterildi mi — ilk
    /// başarılı girişin ardından bir kez sorulsun diye.</summary>
    public bool WasNotificationPromptShown => Preferences.Default.Get(string.Format(NotificationPromptShownKeyFormat, UserId), false);
}
