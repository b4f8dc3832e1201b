/*
 * Holds an opened direct message: its sender, content, sent time, whether a response is allowed,
 * and the student's recorded action and reply text. Each setter notifies through SetProperty.
 */
using System.Globalization;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentDirectMessageDetailViewModel : BaseViewModel
{
    private int _messageId;
    private int _adminUserId;
    private string _adminFullName = "";
    private string _content = "";
    private DateTime _sentAt;
    private bool _canRespond;
    private string _studentActionType = "";
    private string _studentReplyText = "";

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

    public string Content
    {
        get => _content;
        set => SetProperty(ref _content, value);
    }

    public DateTime SentAt
    {
        get => _sentAt;
        set => SetProperty(ref _sentAt, value);
    }

    /// <summary>
    /// A flag filled in by whoever builds the detail. Nothing in this class reads it.
    /// </summary>
    public bool CanRespond
    {
        get => _canRespond;
        set => SetProperty(ref _canRespond, value);
    }

    public string StudentActionType
    {
        get => _studentActionType;
        set => SetProperty(ref _studentActionType, value);
    }

    public string StudentReplyText
    {
        get => _studentReplyText;
        set => SetProperty(ref _studentReplyText, value);
    }

    /// <summary>
    /// With Turkish culture, the format gives the day, month and year, then the Turkish day name,
    /// then 24-hour time. Like the card's label, SentAt's setter does not raise it.
    /// </summary>
    public string SentText => SentAt.ToString("dd.MM.yyyy dddd HH:mm", new CultureInfo("tr-TR"));
}
