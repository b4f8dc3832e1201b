namespace CylaLia.Client.Net.UI.Workflows;

/// <summary>
/// A server question (reply header WMSContentType: Question). A ResponsiblePerson other than the
/// logged user must confirm with their own login.
/// </summary>
public class Confirmation
{
    public string Message { get; set; }
    public string ApproveText { get; set; }
    public string DenialText { get; set; }
    public string ResponsiblePerson { get; set; }
}
