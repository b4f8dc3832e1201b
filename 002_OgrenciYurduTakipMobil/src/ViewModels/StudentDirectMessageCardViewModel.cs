/*
 * Holds one direct message as a list card: its sender, when it was sent, unread and opened flags,
 * and an action label. Each setter notifies through SetProperty.
 */
using System.Globalization;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentDirectMessageCardViewModel : BaseViewModel
{
    private int _messageId;
    private int _adminUserId;
    private string _adminFullName = "";
    private DateTime _sentAt;
    private bool _isUnread;
    private bool _wasOpened;
    private string _actionStateText = "";

    public int MessageId
    {
        get => _messageId;
        set => SetProperty(ref _messageId, value);
    }

    public int AdminUserId
    {
        get => _adminUserId;
        set => SetProperty(ref _adminUserId, value);
    }

    public string AdminFullName
    {
        get => _adminFullName;
        set => SetProperty(ref _adminFullName, value);
    }

    public DateTime SentAt
    {
        get => _sentAt;
        set => SetProperty(ref _sentAt, value);
    }

    public bool IsUnread
    {
        get => _isUnread;
        set => SetProperty(ref _isUnread, value);
    }

    public bool WasOpened
    {
        get => _wasOpened;
        set => SetProperty(ref _wasOpened, value);
    }

    public string ActionStateText
    {
        get => _actionStateText;
        set => SetProperty(ref _actionStateText, value);
    }

    /// <summary>
    /// Uses Turkish culture, so the day name is Turkish. This value is computed, and the SentAt
    /// setter does not raise it, so a later change to SentAt does not refresh it.
    /// </summary>
    public string SentText => SentAt.ToString("dd.MM.yyyy dddd HH:mm", new CultureInfo("tr-TR"));

    /// <summary>
    /// IsUnread's setter does not raise this label either, so toggling IsUnread alone leaves the
    /// shown badge unchanged.
    /// </summary>
    public string BadgeText => IsUnread ? "Yeni Mesaj" : "Gonderilen Mesaj";
}
