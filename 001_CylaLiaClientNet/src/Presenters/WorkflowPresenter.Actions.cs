using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using Microsoft.Maui.ApplicationModel;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.Presenters
{
    /// <summary>
    /// Running a step's actions: local ones move through the workflow, remote ones go to the
    /// server and bring back a changed business item, a new workflow, a question or a choice.
    /// </summary>
    public partial class WorkflowPresenter
    {
        private static readonly Logger log = LogManager.GetLogger("WorkflowPresenter");

        /// <summary>
        /// Reads the entered values into the business item first (checking required fields when an
        /// action sends data or moves forward), then runs each action whose condition holds, in
        /// order. A question, a choice or an error stops the rest; the question and options pages
        /// call this again with the remaining actions.
        /// </summary>
        public virtual async Task HandleActions(object sender, IMessage messageDialog, List<ActionDescription> actions)
        {
            if (actions == null || actions.Count == 0)
                return;
            var workflow = WorkflowService?.Workflow;
            if (workflow != null)
            {
                bool validate = actions.Any(a => IsRemote(a) || string.Equals(a.Return, "Workflow.Next", StringComparison.InvariantCultureIgnoreCase));
                await MainThread.InvokeOnMainThreadAsync(() => LoadFromCurrentView(workflow.CurrentStep, !validate, ""));
            }

            bool loaded = true;
            foreach (var action in actions)
            {
                var current = WorkflowService?.Workflow;
                if (current?.DataBinding?.Object != null && !ConditionAction.ToDoLoad(current.DataBinding.Object, action))
                    continue;
                var actCopy = (ActionDescription)action.Clone();
                PresenterTools.ProcessActionParameters(sender, actCopy);
                if (actCopy.Type.Equals("local", StringComparison.InvariantCultureIgnoreCase))
                {
                    await HandleLocalAction(sender, loaded, actCopy);
                }
                else if (IsRemote(actCopy))
                {
                    var status = await HandleRemoteAction(sender, loaded, actCopy, actions);
                    loaded = status.viewLoaded;
                    if (status.IgnoreNextActionsAfterQuestion)
                        break;
                    if (status.Code != ErrorCode.None)
                    {
                        if (!string.IsNullOrEmpty(status.Message))
                            await messageDialog.ShowMessageWindow("Error", status.Message, "OK");
                        break;
                    }
                }
            }
        }

        private static bool IsRemote(ActionDescription action) => action.Type.Equals("remote", StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Return (else Url) Workflow.Next, Workflow.Back, Workflow.Root or Workflow.Quit moves
        /// through the workflow; anything else is an application command for ActionsService.
        /// </summary>
        public virtual async Task HandleLocalAction(object sender, bool viewLoaded, ActionDescription a)
        {
            var command = string.IsNullOrEmpty(a.Return) ? a.Url : a.Return;
            switch ((command ?? "").ToLowerInvariant())
            {
                case "workflow.next":
                    await WorkflowService.Next();
                    break;
                case "workflow.back":
                    await WorkflowService.Back(true);
                    break;
                case "workflow.root":
                    await WorkflowService.RootWorkflow();
                    break;
                case "workflow.quit":
                    await WorkflowService.Quit();
                    break;
                default:
                    await Locator.Current.GetService<ActionsService>().HandleAction(a, new List<ActionDescription> { a });
                    break;
            }
        }

        /// <summary>
        /// Sends the action: PUT with its content, else GET. The reply is either a question
        /// (WMSContentType: Question, Confirmation JSON) or a choice (WMSContentType: Options,
        /// OptionSelecton JSON), both shown and stopping the remaining actions; or a Workflow JSON,
        /// which is opened; or the changed business item JSON, which replaces the current one and is
        /// shown again, after which Return (Workflow.Next/Back/Root/Quit) moves on. 204 changes
        /// nothing; an error status comes back with the body as the message.
        /// </summary>
        public virtual async Task<Status> HandleRemoteAction(object sender, bool viewLoaded, ActionDescription a, List<ActionDescription> all)
        {
            var status = new Status { Code = ErrorCode.None, viewLoaded = viewLoaded };
            var connection = Locator.Current.GetService<ServerConnection>();
            ConnectionResult result;
            if (a.Parameters != null && a.Parameters.Any(p => p.Type.Equals("content", StringComparison.InvariantCultureIgnoreCase) || p.Type.Equals("jsonContent", StringComparison.InvariantCultureIgnoreCase)))
            {
                result = connection.Put("", a);
            }
            else
            {
                var body = connection.Get(a.Url, a);
                result = new ConnectionResult { StatusCode = string.IsNullOrEmpty(body) ? HttpStatusCode.NoContent : HttpStatusCode.OK, ResponseContent = body };
            }

            if (result.StatusCode == HttpStatusCode.NoContent || string.IsNullOrEmpty(result.ResponseContent))
            {
                if ((int)result.StatusCode >= 400)
                    status.Code = ErrorCode.ServerError;
                return status;
            }
            if ((int)result.StatusCode >= 400)
            {
                status.Code = ErrorCode.ServerError;
                status.Message = result.ResponseContent;
                return status;
            }

            var dialog = Locator.Current.GetService<IMessage>();
            var contentType = ConnectionTools.GetHeaderValue(result, "WMSContentType");
            if (contentType.Equals("Question", StringComparison.InvariantCultureIgnoreCase))
            {
                await dialog.ShowQuestionDialogWindow(JsonSerializer.Deserialize<Confirmation>(result.ResponseContent), a, all);
                status.IgnoreNextActionsAfterQuestion = true;
                return status;
            }
            if (contentType.Equals("Options", StringComparison.InvariantCultureIgnoreCase))
            {
                var options = JsonSerializer.Deserialize<OptionSelecton>(result.ResponseContent);
                await dialog.ShowOptionsDialogWindow(options.Title, options, a, all);
                status.IgnoreNextActionsAfterQuestion = true;
                return status;
            }

            try
            {
                using var json = JsonDocument.Parse(result.ResponseContent);
                if (json.RootElement.ValueKind == JsonValueKind.Object && json.RootElement.TryGetProperty("Steps", out _))
                {
                    var workflow = json.RootElement.Deserialize<Workflow>();
                    await Locator.Current.GetService<ActionsService>().ProcessWorkflow(workflow);
                    status.viewLoaded = true;
                    return status;
                }
                var bi = json.RootElement.Deserialize<BusinessItem>();
                var current = WorkflowService.Workflow;
                if (bi != null && current != null)
                {
                    if (string.IsNullOrEmpty(bi.WorkflowID))
                        bi.WorkflowID = current.DataBinding.Object?.WorkflowID;
                    current.DataBinding.Object = bi;
                }
            }
            catch (JsonException ex)
            {
                log.Error(ex, result.ResponseContent);
                status.Code = ErrorCode.ServerError;
                status.Message = result.ResponseContent;
                return status;
            }

            switch ((a.Return ?? "").ToLowerInvariant())
            {
                case "workflow.next":
                case "workflow.back":
                case "workflow.root":
                case "workflow.quit":
                    await HandleLocalAction(sender, viewLoaded, a);
                    break;
                default:
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        GetCurrentView();
                        LoadToView(WorkflowService.Workflow.CurrentStep);
                    });
                    break;
            }
            status.viewLoaded = true;
            return status;
        }

        /// <summary>
        /// A tap on a control of the step: its actions (or those with the given Id) run off the UI
        /// thread, one tap at a time, as the bottom bar does.
        /// </summary>
        private async void RunControlActions(object sender, string controlName, string actionId = null)
        {
            if (GlobalTaskLock.TaskInRun)
                return;
            var messageDialog = Locator.Current.GetService<IMessage>();
            var actions = WorkItem?.Get(controlName).Where(x => actionId == null || x.Id.Equals(actionId, StringComparison.InvariantCultureIgnoreCase)).ToList();
            if (actions == null || actions.Count == 0)
                return;
            try
            {
                await ProgressBarController.StartProgressBar();
                UnfocusNumericUpDownControl();
                GlobalTaskLock.TaskInRun = true;
                await Task.Run(async () => await HandleActions(sender, messageDialog, actions));
            }
            catch (PropertyNotSetException)
            {
                await messageDialog.ShowMessageWindow("Error", "Required fields are empty", "OK");
            }
            catch (Exception ex)
            {
                log.Error(ex, ex.Message);
                await messageDialog.ShowMessageWindow("Error", ex.Message, "OK");
            }
            finally
            {
                GlobalTaskLock.TaskInRun = false;
                await ProgressBarController.StopProgressBar();
            }
        }
    }
}
