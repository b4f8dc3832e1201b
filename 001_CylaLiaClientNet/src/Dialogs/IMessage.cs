/*
 * Declares an awaitable dialog contract: option selection and confirmation questions, each tied to
 * an action description and the full action list, and message windows in plain and modal forms,
 * each also overloaded to accept an INavigation.
 */
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Dialogs
{
    public interface IMessage
    {
        Task ShowOptionsDialogWindow(String title, OptionSelecton options, ActionDescription act, List<ActionDescription> allActions);
        Task ShowQuestionDialogWindow(Confirmation confirmation, ActionDescription act, List<ActionDescription> allActions);
        Task ShowMessageWindow(string title, string msg, string buttonText);
        Task ShowMessageWindow(string title, string msg, string buttonText, INavigation navigation);
        Task ShowMessageWindowModal(string title, string msg, string buttonText);
        Task ShowMessageWindowModal(string title, string msg, string buttonText, INavigation navigation);
    }
}
