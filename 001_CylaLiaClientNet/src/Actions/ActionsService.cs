/*
 * Carries out the actions of an app description, dispatching on the action's Type. A "remote"
 * action fetches a workflow through WorkflowManager and passes it to ProcessWorkflow, which
 * registers the workflow, its presenter and a shared WorkflowsService in the Splat locator and
 * then starts it. A "local" action is routed by the dot-separated parts of its Url to quitting the
 * app, opening settings or a Barcoder window, uploading a picked file, or quitting the current
 * workflow. Services are resolved from the locator on each call, so whatever is registered at that
 * moment is used.
 */
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Logs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using CylaLia.Client.Net.Views.Barcoder;
using CylaLia.Client.Net.Views.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.Actions;

public class ActionsService
{
    private static readonly NLog.Logger log = LogManager.GetLogger("ActionsService");
    /// <summary>
    /// The remote and local checks are separate ifs, so a Type that is neither does nothing. On the
    /// remote path only WebException is caught; other exceptions reach the caller.
    /// </summary>
    public virtual async Task HandleAction(ActionDescription action, List<ActionDescription> allActions)
    {
        var serverConnection = Splat.Locator.Current.GetService<ServerConnection>();
        var MessageDialog = Splat.Locator.Current.GetService<IMessage>();
        if (action.Type.Equals("remote", StringComparison.InvariantCultureIgnoreCase))
        {
            try
            {
                Workflow workflow = await WorkflowManager.GetWorkflow(action, allActions);
                // A null workflow with StatusErrorMessage set ends the call without a dialog; the
                // flag is reset first so a later failed lookup is not silenced too.
                if (workflow == null && WorkflowManager.StatusErrorMessage)
                {
                    WorkflowManager.StatusErrorMessage = false;
                    return;
                }
                // A workflow without a Uid is rejected because ProcessWorkflow builds its locator
                // keys from the Uid.
                if (workflow == null || string.IsNullOrEmpty(workflow.Uid))
                {
                    await MessageDialog.ShowMessageWindow("Error", "Error when getting item workflow", "Ok");
                }
                else
                {
                    await ProcessWorkflow(workflow);
                }
            }
            catch (System.Net.WebException ex)
            {
                try
                {
                    string message = ex.Message;
                    // Reads the server's response body, when there is one, so it can be shown
                    // instead of the generic exception text. Any failure here is only logged.
                    if (ex.Response != null)
                    {
                        using (var stream = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            message = stream.ReadToEnd();
                        }
                        ex.Response.Close();
                    }
                    await MessageDialog.ShowMessageWindow("Error", message, "Ok");
                }
                catch (Exception rex)
                {
                    log.Error(rex, "HandleAction remote error");
                }
            }
        }
        if (action.Type.Equals("local", StringComparison.InvariantCultureIgnoreCase))
        {
            // The Url is lowercased and split on dots, so "Application.Settings" becomes
            // ["application","settings"]; url[0] picks the area and url[1] the command. An
            // "application" Url needs a second part, since url[1] is read without a length check.
            string[] url = action.Url.ToLower(CultureInfo.InvariantCulture).Split('.');
            var returnType = action.Return;

            if (url[0].Equals("application", StringComparison.InvariantCultureIgnoreCase))
            {
                if (url[1].Equals("quit", StringComparison.InvariantCultureIgnoreCase))
                {
                    var appExit = Splat.Locator.Current.GetService<IApplicationExit>();
                    await MainThread.InvokeOnMainThreadAsync(() => appExit.QuitApplication());
                }
                else if (url[1].Equals("settings", StringComparison.InvariantCultureIgnoreCase))
                {
                    INavigation Navigation = Splat.Locator.Current.GetService<INavigation>();
                    // The page is pushed first, and only then are the loaded workflows and the
                    // root work item cleared.
                    await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(new OptionsPageNew()));
                    WorkflowManager.ClearWorkFlows();
                    WorkflowsService.RemoveFromRootWorkItem();
                }
                else if (url[1].Equals("pdc", StringComparison.InvariantCultureIgnoreCase) ||
                             url[1].Equals("pdc", StringComparison.InvariantCultureIgnoreCase))
                {
                }
                else if (url[1].Equals("Barcoder", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The window is found by its title, so a repeated action reuses an open
                    // "Barcoder definitions" window instead of opening another; the resolved page
                    // is used only for a new window.
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        BarcoderPage barcoderPage = MauiProgram.Services.GetService<BarcoderPage>();
                        Window window = Application.Current.Windows
                            .Where(w => string.Equals(w.Title, "Barcoder definitions", StringComparison.InvariantCultureIgnoreCase))
                            .FirstOrDefault();

                        if (window == null)
                        {
                            window = new Window();
                            window.Page = new NavigationPage(barcoderPage);
                            window.Title = "Barcoder definitions";
                            Application.Current.OpenWindow(window);
                        }

                    });
                }
            }
            else if (url[0].Equals("TimerHistory", StringComparison.InvariantCultureIgnoreCase))
            {
            }
            else if (url[0].Equals("TakePhoto", StringComparison.InvariantCultureIgnoreCase))
            {
                await MainThread.InvokeOnMainThreadAsync(() => TakePhoto());
            }
            else if (!string.IsNullOrEmpty(returnType) && returnType.Equals("Workflow.Quit", StringComparison.InvariantCultureIgnoreCase))
            {
                // Reached only when url[0] matched none of the areas above. Nothing happens if no
                // WorkflowsService is registered yet.
                WorkflowsService service = Splat.Locator.Current.GetService<WorkflowsService>();
                if (service != null)
                {
                    await service.Quit();
                }
            }
        }
    }

    private void LogOut()
    {
    }


    /// <summary>
    /// For Uid "Ab1" the workflow is registered under "ab1", the presenter under "presenter:Ab1"
    /// (case kept), and presenter.Uid becomes "service:Ab1".
    /// </summary>
    public virtual async Task ProcessWorkflow(Workflow workflow)
    {
        var realWorkflow = Splat.Locator.Current.GetService<Workflow>(workflow.Uid.ToLower(CultureInfo.InvariantCulture));
        if (realWorkflow == null)
        {
            Splat.Locator.CurrentMutable.RegisterConstant(workflow, typeof(Workflow), workflow.Uid.ToLower(CultureInfo.InvariantCulture));
        }
        else
        {
            // The old registration is removed first, so the key resolves to the newest workflow
            // object.
            Splat.Locator.CurrentMutable.UnregisterCurrent<Workflow>(workflow.Uid.ToLower(CultureInfo.InvariantCulture));
            Splat.Locator.CurrentMutable.RegisterConstant(workflow, typeof(Workflow), workflow.Uid.ToLower(CultureInfo.InvariantCulture));
        }


        var presenter = Splat.Locator.Current.GetService<WorkflowPresenter>($"presenter:{workflow.Uid}");
        // A presenter is created once per Uid and reused later; the EnableTelemetry setting is
        // read only at that first creation.
        if (presenter == null)
        {
            if (!SettingsManager.GetConfigAppSettingsBoolValue("EnableTelemetry"))
            {
                presenter = new WorkflowPresenter();
            }
            else
            {
                // The Castle class proxy routes calls through CustomTraceInterceptor; it can
                // intercept only virtual members of WorkflowPresenter.
                var generator = new Castle.DynamicProxy.ProxyGenerator();
                var interceptor = new CustomTraceInterceptor();
                presenter = generator.CreateClassProxy<WorkflowPresenter>(interceptor);
            }
            Splat.Locator.CurrentMutable.RegisterConstant(presenter, typeof(WorkflowPresenter), $"presenter:{workflow.Uid}");

        }
        presenter.Uid = $"service:{workflow.Uid}";


        var workflowsService = Splat.Locator.Current.GetService<WorkflowsService>();
        // One WorkflowsService is created lazily and registered without a key, so all workflows
        // share it; it is registered before Start, so a lookup made during Start returns this
        // instance.
        if (workflowsService == null)
        {
            workflowsService = new WorkflowsService();
            Splat.Locator.CurrentMutable.RegisterConstant(workflowsService, typeof(WorkflowsService));
        }

        await workflowsService.Start(workflow);

    }

    /// <summary>
    /// Lets the user pick a file and uploads it to "api/attachments/loafile". A cancelled pick or a
    /// picker exception leaves the path empty, so nothing is uploaded; the exception is logged, not
    /// rethrown.
    /// </summary>
    public async Task TakePhoto()
    {
        var fileToUpload = "";
        try
        {
            var result = await FilePicker.Default.PickAsync(new PickOptions { PickerTitle = "Please select a file" });
            if (result != null)
            {
                fileToUpload = result.FullPath;
            }
        }
        catch (Exception ex)
        {
            log.Error(ex, "TakePhoto");
        }

        ServerConnection serverConnection = Splat.Locator.Current.GetService<ServerConnection>();

        if (!string.IsNullOrEmpty(fileToUpload))
        {
            string link = serverConnection.HttpUploadFile(
                "api/attachments/loafile",
                fileToUpload);

            // A non-empty link is stored under "Attachment" in the data-binding object of the
            // shared WorkflowsService's workflow, which must already be registered.
            if (!string.IsNullOrEmpty(link))
            {
                var workflow = Splat.Locator.Current.GetService<WorkflowsService>();
                workflow.Workflow.DataBinding.Object["Attachment"] = link;
            }
        }
    }
}
