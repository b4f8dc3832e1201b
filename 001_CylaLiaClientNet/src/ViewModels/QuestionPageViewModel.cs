/*
 * Shows a confirmation question for one action in a sequence and, on approval, runs that sequence
 * from the questioned action onward. The constructor works on cloned actions and a new list, and
 * copies the confirmation's texts into bindable properties. Denial only closes the page. Approve
 * trims the list so the questioned action comes first and marks it to skip the question. It then
 * either hands the trimmed list to a login page for the responsible person or runs it through the
 * workflow presenter under the global task lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using NLog;
using Splat;

namespace CylaLia.Client.Net.ViewModels;

public class QuestionPageViewModel : INotifyPropertyChanged
{
    private static Logger log = LogManager.GetLogger("QuestionPageViewModel");
    private string _title;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
        }
    }

    private string _approveText;

    public string ApproveText
    {
        get => _approveText;
        set
        {
            _approveText = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ApproveText)));
        }
    }

    private string _denialText;

    public string DenialText
    {
        get => _denialText;
        set
        {
            _denialText = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DenialText)));
        }
    }

    private ActionDescription questionAction;

    private List<ActionDescription> allActions;

    private Confirmation _confirmation;

    private bool _approveStarted;

    /// <summary>
    /// The list built here is new, so trimming it later leaves the caller's list intact; the
    /// questioned action and the list elements are the objects Clone returns.
    /// </summary>
    public QuestionPageViewModel(Confirmation conf, ActionDescription act, List<ActionDescription> allActions)
    {
        this.questionAction = act.Clone() as ActionDescription;
        this.allActions = allActions.Select(x => x.Clone() as ActionDescription).ToList();
        Title = conf.Message;
        ApproveText = conf.ApproveText;
        DenialText = conf.DenialText;
        _confirmation = conf;
    }

    /// <summary>
    /// Each read of the property builds a new Command bound to Approve.
    /// </summary>
    public ICommand ApproveCommand
    {
        get => new Command(Approve);
    }

    public ICommand DenialCommand
    {
        get => new Command(Denial);
    }

    /// <summary>
    /// Pops the page on the main thread and runs nothing else.
    /// </summary>
    private async void Denial()
    {
        var Navigation = Locator.Current.GetService<INavigation>();
        await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
    }

    private async void Approve()
    {
        // Returns if any global task is running or this instance has already begun an approval, so
        // repeated taps start the workflow at most once per page.
        if (GlobalTaskLock.TaskInRun || _approveStarted)
        {
            return;
        }

        _approveStarted = true;

        WorkflowsService service = Locator.Current.GetService<WorkflowsService>();
        IMessage messageDialog = Locator.Current.GetService<IMessage>();

        // Finds the questioned action's position by Guid; if no Guid matches, the list and
        // parameters stay as they were.
        int indexOfAction = 0;
        bool foundCurrentAction = false;
        foreach (var action in allActions)
        {
            if (action.Guid == questionAction.Guid)
            {
                foundCurrentAction = true;
                break;
            }

            indexOfAction++;
        }

        if (foundCurrentAction)
        {
            // Drops every action before the questioned one, e.g. [A, B, C] with B questioned gives
            // indexOfAction 1 and leaves [B, C].
            this.allActions.RemoveRange(0, indexOfAction);
            List<ActionParameter> parameters = new List<ActionParameter>();
            parameters.AddRange(this.questionAction.Parameters);
            parameters.Add(new ActionParameter()
                       { Name = "ignoreQuestion", Type = "uri", Value = "true" });
            // Index 0 is now the questioned action; its parameters become the question action's
            // own plus ignoreQuestion=true, so running it again does not raise this question.
            this.allActions[0].Parameters = parameters.ToArray();
        }

        var Navigation = Locator.Current.GetService<INavigation>();
        await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
        ConnectionUser loggedUser = Locator.Current.GetService<ConnectionUser>();

        // A named responsible person who differs from the logged-in WMS user (case-insensitive)
        // must log in first, and the login page receives the trimmed actions instead of running
        // them here.
        if (!string.IsNullOrEmpty(_confirmation.ResponsiblePerson) && !loggedUser.UserNameWMS.Equals(_confirmation.ResponsiblePerson, StringComparison.InvariantCultureIgnoreCase))
        {
            ConfirmationLoginPageViewModel vm =
                new ConfirmationLoginPageViewModel(_confirmation.ResponsiblePerson, this.allActions);
            await MainThread.InvokeOnMainThreadAsync(() =>
                Navigation.PushAsync(new Views.ConfirmationLoginPage(vm)));
        }
        else
        {
            await MainThread.InvokeOnMainThreadAsync(CylaLia.Client.Net.Tools.ProgressBarController.StartProgressBar);
            // Set after the progress bar starts and cleared in finally, so a failed workflow does
            // not leave the lock held.
            GlobalTaskLock.TaskInRun = true;
            try
            {
                // Runs the presenter off the UI thread; exceptions from it are logged and not
                // shown, and the progress bar is stopped afterwards either way.
                await Task.Run(async () =>
                {
                    await service.Presenter.HandleActions(this, messageDialog, allActions);
                });
            }
            catch (Exception exception)
            {
                log.Error(exception, exception.Message);
            }
            finally
            {
                GlobalTaskLock.TaskInRun = false;
            }

            await MainThread.InvokeOnMainThreadAsync(CylaLia.Client.Net.Tools.ProgressBarController.StopProgressBar);
        }
    }
}
