/*
 * A CommunityToolkit messenger message whose only content is one string value handed to the base.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CylaLia.Client.Net.Dialogs;

public class RefreshRequiredMessage : ValueChangedMessage<string>
{
    public RefreshRequiredMessage(string value) : base(value)
    {
    }
}
