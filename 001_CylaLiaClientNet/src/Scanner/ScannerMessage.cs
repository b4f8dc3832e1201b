using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CylaLia.Client.Net.Scanner
{
    /// <summary>
    /// A scan sent through WeakReferenceMessenger.Default, as the characters read.
    /// </summary>
    public class ScannerMessage : ValueChangedMessage<char[]>
    {
        public ScannerMessage(char[] value) : base(value)
        {
        }
    }
}
