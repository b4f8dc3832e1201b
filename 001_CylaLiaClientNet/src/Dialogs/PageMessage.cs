/*
 * Shows message, option and question pages by pushing them onto a MAUI navigation stack from the
 * main thread. Overloads without an INavigation argument resolve one from the Splat locator on the
 * caller's thread before switching threads, and the others use the one passed in. Message pages
 * get their title, text and button label through the page's view model.
 */
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using CylaLia.Client.Net.Views;
using Splat;

namespace CylaLia.Client.Net.Dialogs;

public class PageMessage : IMessage
{
    public async Task ShowMessageWindow(string title, string msg, string buttonText)
    {
        INavigation Navigation = Locator.Current.GetService<INavigation>();
        // Awaiting the main-thread call means the returned task ends once the push itself has
        // completed, not when the user leaves the page.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {

            var page = new MessagePage();
            page.ViewModel.Title = title;
            page.ViewModel.Message = msg;
            page.ViewModel.BtnLabel = buttonText;
            await Navigation.PushAsync(page);
        });
    }
    public async Task ShowMessageWindow(string title, string msg, string buttonText, INavigation navigation)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {

            // Only this overload also gives the navigation to the page's constructor besides
            // pushing with it.
            var page = new MessagePage(navigation);
            page.ViewModel.Title = title;
            page.ViewModel.Message = msg;
            page.ViewModel.BtnLabel = buttonText;
            await navigation.PushAsync(page);
        });
    }
    public async Task ShowMessageWindowModal(string title, string msg, string buttonText)
    {
        INavigation Navigation = Locator.Current.GetService<INavigation>();
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {

            var page = new MessagePage();
            page.ViewModel.Title = title;
            page.ViewModel.Message = msg;
            page.ViewModel.BtnLabel = buttonText;
            // IsModal is set before PushModalAsync, so it already holds when the page is shown.
            page.ViewModel.IsModal = true;
            await Navigation.PushModalAsync(page);
        });
    }
    public async Task ShowMessageWindowModal(string title, string msg, string buttonText, INavigation navigation)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {

            var page = new MessagePage();
            page.ViewModel.Title = title;
            page.ViewModel.Message = msg;
            page.ViewModel.BtnLabel = buttonText;
            page.ViewModel.IsModal = true;
            await navigation.PushModalAsync(page);
        });
    }
    public async Task ShowOptionsDialogWindow(string title, OptionSelecton options, ActionDescription act, List<ActionDescription> allActions)
    {
        INavigation Navigation = Locator.Current.GetService<INavigation>();
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {

            // The options, the current action and the full action list go straight to the page
            // constructor; no view model properties are set here.
            var page = new DialogOptionsPage(options, act, allActions);
            await Navigation.PushAsync(page);
        });
    }

    public async Task ShowQuestionDialogWindow(Confirmation conf, ActionDescription act, List<ActionDescription> allActions)
    {
        INavigation Navigation = Locator.Current.GetService<INavigation>();
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // The confirmation and both action arguments pass through unchanged, and the page is
            // pushed non-modally like the options dialog.
            var page = new QuestionPage(conf, act, allActions);
            await Navigation.PushAsync(page);
        });
    }
}
