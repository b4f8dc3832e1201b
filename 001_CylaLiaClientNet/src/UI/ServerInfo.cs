namespace CylaLia.Client.Net.UI;

/// <summary>
/// Reply of the server's Api/info request. An empty ServerVersion means the server was not
/// reached, and ErrorMsg then says why.
/// </summary>
public class ServerInfo
{
    public string ServerVersion { get; set; }
    public string ErrorMsg { get; set; }
}
