/*
 * Fetches workflow definitions from the server for an action and keeps a shared static cache of
 * some of them. GetWorkflow is the entry point. Actions without a ConstWorkflowId are requested
 * from the server on every call. Actions with one are fetched once, stored by that id, and then
 * handed out as clones that get fresh Guid header values. GetFromController sends either a GET or
 * a PUT, and on its error and question paths it returns null and sets StatusErrorMessage.
 * ClearWorkFlows empties the cache so later calls fetch again.
 */
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using Splat;
using System.Net;
using System.Text.Json;

namespace CylaLia.Client.Net.Actions
{
    public class WorkflowManager
    {
        /// <summary>
        /// Holds the original cached workflows keyed by ConstWorkflowId. It is created lazily in
        /// GetWorkflow, and callers only ever receive clones of its entries.
        /// </summary>
        private static Dictionary<string, Workflow> _Workflows;
        /// <summary>
        /// GetFromController sets this to true on its error and question paths; nothing in this
        /// class resets it to false.
        /// </summary>
        public static bool StatusErrorMessage { get; set; }

        private static async Task<Workflow> GetFromController(ActionDescription action, List<ActionDescription> allActions)
        {
            var connectionService = Locator.Current.GetService<ServerConnection>();

            // With no parameters, or none of type "content", a GET to action.Url is used;
            // otherwise the action is sent as a PUT further down.
            if (action.Parameters == null || action.Parameters.Count(pr => pr.Type.Equals("content", StringComparison.InvariantCultureIgnoreCase)) == 0)
            {
                string result = connectionService.Get(action.Url, action);
                if (string.IsNullOrEmpty(result))
                {
                    StatusErrorMessage = true;
                    return null;
                }

                Workflow workflow = null;
                try
                {
                    // If the body is not workflow JSON, the catch treats it as a server message:
                    // the license marker goes to the exception manager, and any other text is
                    // shown in an error window.
                    workflow = JsonSerializer.Deserialize<Workflow>(result);                    
                }
                catch
                {
                    IMessage messageService = Locator.Current.GetService<IMessage>();
                    if (result.Equals("WMSServerNoValidLicense", StringComparison.InvariantCultureIgnoreCase))
                    {
                        StatusErrorMessage = true;
                        ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), new Exception());

                    }
                    else
                    {
                        await messageService.ShowMessageWindow("Error", result, "OK");
                        StatusErrorMessage = true;
                    }
                }
                return workflow;

            }

            var connectionResult = connectionService.Put("", action);
            string workflowJson = "";

            // A 204 response means there is no workflow, so null is returned before any headers or
            // body are read.
            if (connectionResult.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                StatusErrorMessage = true;
                return null;
            }
            else
            {
                workflowJson = connectionResult.ResponseContent;
            }

            // The header value chooses between a Question payload and a workflow once the 500 case
            // has been handled.
            var contentType = ConnectionTools.GetHeaderValue(connectionResult, "WMSContentType");

            // On a 500 response the body is the error text; an empty body sets the flag without
            // showing a window.
            if (connectionResult.StatusCode == HttpStatusCode.InternalServerError)
            {
                string message = connectionResult.ResponseContent;
                if (message.Equals("WMSServerNoValidLicense", StringComparison.InvariantCultureIgnoreCase))
                {
                    StatusErrorMessage = true;
                    ExceptionManager.Manager.CatchException(new Exception("ErrorConnection"), new Exception());
                }
                else
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        IMessage messageService = Locator.Current.GetService<IMessage>();
                        await messageService.ShowMessageWindow("Error", message, "OK");
                    }
                    StatusErrorMessage = true;
                }

                return null;
            }

            // A "Question" content type carries a Confirmation rather than a workflow, so the
            // dialog is shown with the action and all actions and the caller gets null.
            if (contentType.Equals("Question", StringComparison.InvariantCultureIgnoreCase))
            {
                Confirmation question = JsonSerializer.Deserialize<Confirmation>(workflowJson);
                IMessage messageService = Locator.Current.GetService<IMessage>();
                await messageService.ShowQuestionDialogWindow(question, action, allActions);
                StatusErrorMessage = true;
                return null;
            }

            return JsonSerializer.Deserialize<Workflow>(workflowJson);

        }

        private static void GenerateGuid(Workflow workflow)
        {
            // Guid is always replaced, but CacheId only when the header already has it, so clones
            // of one cached original do not share these ids.
            workflow.DataBinding.Object.Header["Guid"] = Guid.NewGuid();
            if(workflow.DataBinding.Object.Header.Exists(x => x.Name.Equals("CacheId")))
                workflow.DataBinding.Object.Header["CacheId"] = Guid.NewGuid();
        }

        internal static async Task<Workflow> GetWorkflow(ActionDescription action, List<ActionDescription> allActions)
        {
            // If no cache - Get from controller
            if (String.IsNullOrEmpty(action.ConstWorkflowId))
                return await GetFromController(action, allActions);

            // If workflow dictionary is null - Initialize dictionary (we are not doing this in constructor because it would initialize all workflows from all apps)
            if (_Workflows == null)
                _Workflows = new Dictionary<string, Workflow>();

            // If workflow is already in dictionary : return cloned workflow
            if (_Workflows.ContainsKey(action.ConstWorkflowId))
            {
                // Cloning leaves the cached original untouched, so per-use changes such as the new
                // Guid never reach later callers.
                Workflow workflow = _Workflows[action.ConstWorkflowId].Clone() as Workflow;
                GenerateGuid(workflow);
                return workflow;

            }

            // Get workflow from controller
            Workflow newWorkflow  = await GetFromController(action, allActions);
            // Add workflow to dictionary and return cloned one
            if (newWorkflow != null)
            {
                // Only non-null results are stored, so a failed fetch is tried again on the next
                // call with the same id.
                _Workflows.Add(action.ConstWorkflowId, newWorkflow);
                Workflow clonedWorkflow = newWorkflow.Clone() as Workflow;
                GenerateGuid(clonedWorkflow);

                return clonedWorkflow;
            }
            else
                return null;


        }

        public static bool StatusClear { get; set; }

        /// <summary>
        /// After this the next GetWorkflow for any cached id requests the server again; StatusClear
        /// is set to true and is not reset here.
        /// </summary>
        public static void ClearWorkFlows()
        {
            StatusClear = true;
            if (_Workflows != null)
                _Workflows.Clear();

        }
    }
}
