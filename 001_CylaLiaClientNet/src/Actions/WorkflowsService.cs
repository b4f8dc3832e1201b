/*
 * Runs a stack of workflows, showing one step at a time in a shared workspace, and feeds barcode
 * scans into the current step. A scan comes either from a registered BarcodeScanner event or, when
 * there is no scanner, as a ScannerMessage through the messenger. Both paths take the global task
 * lock, show a progress bar and run HandleScan2 off the main thread. HandleScan2 runs the scanner
 * actions set up for the current step through a presenter kept per workflow. If no action
 * navigated away, it then writes the scan into the last focused control. Start pushes a workflow
 * and shows its first step, Next, Back and RootWorkflow move within it, and Quit pops it and shows
 * the workflow beneath or the main page, with the stack, presenters and work items shared through
 * the Splat locator.
 */
using CommunityToolkit.Mvvm.Messaging;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Factory;
using CylaLia.Client.Net.Logs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Models.Barcoder.FormData;
using CylaLia.Client.Net.Placeholders;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.Scanner;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.UI;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.Views.Controls;
using CylaLia.Client.Net.WeightScale;
using CylaLia.Client.Net.Workitems;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Castle.DynamicProxy;
using Microsoft.Maui.Controls;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
#pragma warning disable CS0168 // Variable is declared but never used
#pragma warning disable CS8602 // Dereference of a possibly null reference.
#pragma warning disable CS1998
namespace CylaLia.Client.Net.Actions
{
    public class WorkflowsService
    {
        /// <summary>
        /// Read from the locator once, in the constructor. Start stops before showing anything
        /// while this is null.
        /// </summary>
        private VerticalStackLayout _workspace;
        private delegate void HandleScanDelegate(object sender, string b);

        /// <summary>
        /// Reused from the locator when one is registered, so a new service carries on with the
        /// same stack until RemoveFromRootWorkItem unregisters it.
        /// </summary>
        internal WorkflowStack Stack { get; set; }

        public Workflow Workflow
        {
            // The top of the stack. CurrStep, Presenter and the navigation methods all act on this
            // workflow, and Quit and HandleScan2 treat null as meaning no workflow is open.
            get { return Stack.Current; }
        }

        public VerticalStackLayout Workspace
        {
            get { return _workspace; }
        }

        public BarcodeScanner Scanner { get; protected set; }

        /// <summary>
        /// Only passes through to the current workflow's CurrentStep, so it needs a workflow on the
        /// stack.
        /// </summary>
        public int CurrStep
        {
            get { return Workflow.CurrentStep; }
            set {
                Workflow.CurrentStep = value; }
        }

        public WorkflowPresenter Presenter
        {
            get
            {
                // One presenter per workflow is cached in the locator under "presenter:" plus the
                // workflow Uid. Repeated reads return the same instance until Quit unregisters it.
                var presenter = Locator.Current.GetService<WorkflowPresenter>("presenter:" + Workflow.Uid);
                if (presenter == null)
                {
                    // With EnableTelemetry on, the presenter is a Castle class proxy, so
                    // CustomTraceInterceptor sees its virtual calls. Otherwise a plain instance is
                    // created.
                    var config = SettingsManager.GetConfigAppSettingsBoolValue("EnableTelemetry");
                    if (config)
                    {
                        var generator = new ProxyGenerator();
                        var interceptor = new CustomTraceInterceptor();
                        presenter = generator.CreateClassProxy<WorkflowPresenter>(interceptor);
                    }
                    else
                    {
                        presenter = new WorkflowPresenter();
                    }
                    // The presenter's own Uid uses the "service:" prefix. Start registers the
                    // workflow's work item under that key, and HandleScan2 and Quit look it up the
                    // same way.
                    presenter.Uid = "service:" + Workflow.Uid;
                    Locator.CurrentMutable.RegisterConstant(presenter, typeof(WorkflowPresenter), "presenter:" + Workflow.Uid);
                }
                return presenter;
            }
        }

        /// <summary>
        /// Unhooks the scanner event and message before unregistering. Otherwise the scanner would
        /// keep the old service alive and a new one would handle every scan a second time. The open
        /// workflows go too, so the next service starts with an empty stack.
        /// </summary>
        public static void RemoveFromRootWorkItem()
        {
            var service = Locator.Current.GetService<WorkflowsService>();
            if (service != null && service.Scanner != null)
            {
                service.Scanner.BarcodeScan -= service.Scanner_BarcodeScan;
            }
            if (service != null)
            {
                WeakReferenceMessenger.Default.Unregister<ScannerMessage>(service);
            }
            Locator.CurrentMutable.UnregisterCurrent<WorkflowStack>();
            Locator.CurrentMutable.UnregisterCurrent<WorkflowsService>();
        }

        private static NLog.Logger log = LogManager.GetLogger("WorkflowService");
        public WorkflowsService()
        {
            // Finding or creating the stack first lets every service built this way share one
            // registered WorkflowStack.
            var stack = Locator.Current.GetService<WorkflowStack>();
            if (stack == null)
            {
                stack = new WorkflowStack();
                Locator.CurrentMutable.RegisterConstant(stack, typeof(WorkflowStack));
            };
            this.Stack = stack;
            this._workspace = Locator.Current.GetService<VerticalStackLayout>();

            // The scanner is initialized and hooked here. Only RemoveFromRootWorkItem detaches it
            // again.
            this.Scanner = Locator.Current.GetService<BarcodeScanner>();
            if (this.Scanner != null)
            {
                this.Scanner.Initialize();
                this.Scanner.BarcodeScan += new BarcodeScanner.BarcodeScanEventHandler(Scanner_BarcodeScan);
            }
            else
            {
                // Without a scanner, scans arrive as ScannerMessage through the messenger. They
                // take the same locked path as the hardware event.
                WeakReferenceMessenger.Default.Register<ScannerMessage>(
                this,
                async (r, m) =>
                {
                    await OnMessageReceived(m.Value);
                });
            }
        }

        /// <summary>
        /// Wraps the raw characters in BarcodeScannerEventArgs, so the messenger path hands
        /// HandleScan2 the same argument type as the hardware event.
        /// </summary>
        private async Task OnMessageReceived(char[] message)
        {
            // A scan that arrives while any task holds GlobalTaskLock is dropped, not queued.
            if (GlobalTaskLock.TaskInRun)
            {
                return;
            }
            var barcodeEventData = new BarcodeScannerEventArgs(message);
            try
            {
                GlobalTaskLock.TaskInRun = true;
                await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StartProgressBar);
                // HandleScan2 runs on the thread pool and sends its own UI changes to the main
                // thread.
                await Task.Run(async () => await HandleScan2(this, barcodeEventData));
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, because the messenger callback has no caller
                // that could handle them.
                log.Error(ex, ex.Message);
            }
            finally
            {
                // Cleared in finally, even when HandleScan2 throws. If the lock stayed set, every
                // later scan would be dropped.
                GlobalTaskLock.TaskInRun = false;
                await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StopProgressBar);
            }
        }
        /// <summary>
        /// Async void event handler, so exceptions are caught here. It follows the same lock,
        /// progress bar and background steps as OnMessageReceived, using the event's own sender and
        /// arguments.
        /// </summary>
        public async void Scanner_BarcodeScan(object sender, BarcodeScannerEventArgs e)
        {
            if (GlobalTaskLock.TaskInRun)
            {
                return;
            }
            try
            {
                GlobalTaskLock.TaskInRun = true;
                await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StartProgressBar);
                await Task.Run(async () => await HandleScan2(sender, e));
            }
            catch (Exception ex)
            {
                log.Error(ex, ex.Message);
            }
            finally
            {
                GlobalTaskLock.TaskInRun = false;

                await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StopProgressBar);
            }
        }
        List<string> izToTrim = new() { "91", "92", "93", "94", "95", "10", "253", "400", "21" };

        /// <summary>
        /// Works in three stages: calculator input, then the scanner actions for the current step,
        /// then filling the focused control with the scanned text.
        /// </summary>
        public virtual async Task HandleScan2(object sender, BarcodeScannerEventArgs e)
        {
            var currentPage = NavigationHelper.GetCurrentPage();
            // On the calculator page, a scan that parses as an invariant-culture number, such as
            // "12.5", goes to the calculator view model. The method then returns at the next
            // check, since that page is not MainPage.
            if (currentPage != null && currentPage is CalculatorPage)
            {
                var vm = (currentPage.BindingContext as CalculatorViewModel);
                if (double.TryParse(e.Data, NumberStyles.Number, CultureInfo.InvariantCulture, out var numericValue))
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        vm.SetValuesFromScanner(numericValue);
                    });
                }
            }
            // Scans on any page other than MainPage stop here. A null current page goes on.
            if (currentPage != null && currentPage is not MainPage)
            {
                return;
            }

            if (Workflow == null)
            {
                return;
            }

            try
            {
                // Name and step are captured before any action runs, so the code can tell
                // afterwards whether an action navigated away.
                var workflowBefore = this.Workflow.Name;
                var stepBefore = this.CurrStep;

                var newWorkFlowName = string.Empty;
                int newStep = -1;

                // The step shown when the scan arrived. Its Name selects the scanner actions and
                // its Items drive the copying of control values.
                var st = this.Workflow.Steps[this.CurrStep];
                _ = Locator.Current.GetService<WorkflowWorkItem>($"service:{this.Workflow.Uid}");
                var mainPageController = Locator.Current.GetService<MainPageController>();

                bool statusLocalActionWorkflowNext = false;
                // Controls and the focused control name are read before the actions run, so both
                // stages use the same snapshot.
                var controlsList = mainPageController.GetAllControls();
                var lastFocusedControlName = FocusedControlManager.Manager.LastFocusedControlName;
                if (this.Workflow.ScannerActions != null)
                {
                    // Actions are matched to the step by name, ignoring case. Several can match,
                    // and they run in order.
                    var actions = this.Workflow.ScannerActions.Where(a => a.Name.Equals(st.Name, StringComparison.InvariantCultureIgnoreCase));

                    foreach (var item in actions)
                    {

                        // The clone is what gets its parameters rewritten and is handed to the
                        // presenter. The condition check below reads the original item.
                        var actCopy = (ActionDescription)item.Clone();
                        if (ConditionAction.ToDoLoad((Workflow).DataBinding.Object, item))
                        {
                            if (actCopy.Parameters != null)
                            {
                                PresenterTools.ProcessActionParameters(this, actCopy);

                                var parameters = actCopy.Parameters.ToList();
                                // Each "Scanner.Value" token in a parameter value becomes the
                                // scanned text. For example, "code=Scanner.Value" with a scan of
                                // "ABC" becomes "code=ABC".
                                parameters.ForEach(a => a.Value = a.Value.Replace("Scanner.Value", e.Data));

                                // The placeholder bundles the raw scanner data, the WMS form
                                // details and the content business item. It is later serialized
                                // into the content parameter.
                                var tempP = new ScannerPlaceholder();
                                tempP.ScannerData = e.ScannerData;

                                WMSFormDetailsService s = new();
                                // Form details are fetched again for each matching action that has
                                // parameters.
                                CurrentFormData wmsFormDetails = await s.GetCurrentWMSFormDetails(true);
                                tempP.ScannerData.WMSTransaction = (int)wmsFormDetails.WMSTransaction;
                                tempP.ScannerData.WMSFormId = wmsFormDetails.WMSFormId;
                                // Only the first parameter of type "content" is used. Any others
                                // keep their values.
                                var actionPar = parameters.FirstOrDefault(pr => pr.Type.Equals("content", StringComparison.InvariantCultureIgnoreCase));

                                if (actionPar != null)
                                {
                                    // A value containing "BusinessItems" is read as a placeholder
                                    // holding a list, and only the last item gets the focused
                                    // control name and the control values. Any other value is read
                                    // as a single BusinessItem.
                                    if (actionPar.Value.Contains("BusinessItems"))
                                    {
                                        var contentData = JsonSerializer.Deserialize<BusinessItemPlaceholder>(actionPar.Value); 
                                        tempP.PlaceHolder = contentData;
                                        if (tempP.PlaceHolder.BusinessItems.LastOrDefault() != null)
                                        {
                                            if (!string.IsNullOrEmpty(lastFocusedControlName))
                                            {
                                                tempP.PlaceHolder.BusinessItems.LastOrDefault().Header["FocusedControl"] = lastFocusedControlName;
                                            }
                                            LoadValuesToBiFromControls(st, controlsList, tempP.PlaceHolder.BusinessItems.LastOrDefault());

                                        }
                                    }
                                    else
                                    {
                                        var content = JsonSerializer.Deserialize<BusinessItem>(actionPar.Value);
                                        LoadValuesToBiFromControls(st, controlsList, content);
                                        if (content != null && !string.IsNullOrEmpty(lastFocusedControlName))
                                        {
                                            content.Header["FocusedControl"] = lastFocusedControlName;

                                        }
                                        tempP.BusinessItem = content;
                                    }
                                    // The content parameter's JSON is replaced by the whole
                                    // placeholder, wrapping the item read from it.
                                    actionPar.Value = JsonSerializer.Serialize(tempP);

                                }
                                else
                                {
                                    
                                    // Without a content parameter, one is added carrying the
                                    // placeholder, which then holds only scanner and WMS data.
                                    parameters.Add(new ActionParameter
                                    {
                                        Name = "terefere",
                                        Value = JsonSerializer.Serialize(tempP),
                                        Type = "content"
                                    });


                                }

                                actCopy.Parameters = parameters.ToArray();
                            }
                            bool loaded = true;
                            // A local action whose Return is "Workflow.Next" turns off the
                            // focused-control fill below.
                            if (actCopy.Type.Equals("local", StringComparison.InvariantCultureIgnoreCase))
                            {
                                await this.Presenter.HandleLocalAction(sender, loaded, actCopy);
                                if (actCopy.Return.Equals("Workflow.Next", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    statusLocalActionWorkflowNext = true;
                                }

                            }
                            if (actCopy.Type.Equals("remote", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Remote actions also receive the full matched list. The returned
                                // status can stop the remaining actions, either after a question
                                // or on any error code.
                                var status = await this.Presenter.HandleRemoteAction(sender, loaded, actCopy, actions.ToList());
                                loaded = status.viewLoaded;
                                if (status.IgnoreNextActionsAfterQuestion)
                                {
                                    break;
                                }

                                if (status.Code != Models.Enums.ErrorCode.None)
                                {
                                    if (!string.IsNullOrEmpty(status.Message))
                                    {

                                        // An error code without a message still stops the loop,
                                        // but shows no window.
                                        await Locator.Current.GetService<IMessage>().ShowMessageWindow("Error", status.Message, "Ok");
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }

                // Read after the actions, because one of them may have moved to another workflow
                // or step.
                newWorkFlowName = this.Workflow.Name;
                newStep = this.CurrStep;
                if (!statusLocalActionWorkflowNext && !String.IsNullOrEmpty(lastFocusedControlName))
                {
                    // The scan fills a control only when the same workflow is still open at the
                    // same step. Names are compared ignoring case.
                    if (workflowBefore.Equals(newWorkFlowName, StringComparison.InvariantCultureIgnoreCase) && stepBefore == newStep)
                    {
                        // The first control whose CT name matches the last focused name gets the
                        // scan, and the loop ends there. A numeric control takes it only if it
                        // parses as an invariant-culture decimal; otherwise nothing is written.
                        foreach (var control in controlsList)
                        {
                            var controlName = control.GetValue(CTControl.CTNameProperty)?.ToString();
                            if (!string.IsNullOrEmpty(controlName) && (controlName.Equals(lastFocusedControlName, StringComparison.InvariantCultureIgnoreCase)))
                            {

                                if (control is CT_Entry ctEntry)
                                {
                                    await MainThread.InvokeOnMainThreadAsync(() => ctEntry.SetValue(CT_Entry.TextProperty, e.Data));
                                    break;
                                }

                                if (control is CT_Editor ctEditor)
                                {
                                    await MainThread.InvokeOnMainThreadAsync(() => ctEditor.SetValue(CT_Editor.TextProperty, e.Data));
                                    break;
                                }
                                if (control is CT_CollectionView ctCollectionView)
                                {
                                    // The filter is set through a background wait, because this
                                    // scan still holds the global lock, which is released only
                                    // after HandleScan2 returns. The call is not awaited.
                                    WaitToFinishTaskInRunAndInvokeOnMainThreadAsync(async () => ctCollectionView.SetFilterValue(e.Data));
                                    break;
                                }
                                if (control is ICT_NumericUpDown ctNum)
                                {
                                    if (!decimal.TryParse(e.Data, NumberStyles.Number, CultureInfo.InvariantCulture, out var numericValue))
                                    {
                                        break;
                                    }
                                    await MainThread.InvokeOnMainThreadAsync(() => { ctNum.ViewModel.Value = numericValue; ctNum.FocusTextBox(); });
                                    break;
                                }

                            }
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                // Logged only. The calling scan handler then clears the lock and stops the
                // progress bar as usual.
                log.Error(ex);
            }

        }

        /// <summary>
        /// Fire-and-forget. It checks the global lock every 100 ms, up to 100 times (about 10
        /// seconds), then runs the action on the main thread whether or not the lock was released.
        /// </summary>
        public static void WaitToFinishTaskInRunAndInvokeOnMainThreadAsync(Func<Task> mainThreadAction)
        {
            Task.Run(async () =>
                {
                    int maxRetries = 100; // Maximum number of retries (adjust as needed)
                    int retries = 0;

                    while (CylaLia.Client.Net.Tools.GlobalTaskLock.TaskInRun && retries < maxRetries)
                    {
                        await Task.Delay(100); // Add a 100-millisecond delay between checks
                        retries++;
                    }
                    await MainThread.InvokeOnMainThreadAsync(mainThreadAction);
                }
            );
        }

        /// <summary>
        /// Copies control values into bi's header. A control counts when a step item's Uid equals
        /// its CT name and that item's Databind has DatasourceId "Header". BindField names the
        /// header property, and a property the header lacks is skipped, not added.
        /// </summary>
        internal static void LoadValuesToBiFromControls(Step st, List<View> controlsList, BusinessItem bi)
        {
            foreach (var control in controlsList)
            {
                var controlName = control.GetValue(CTControl.CTNameProperty).ToString();
                var stepItem = st.Items.FirstOrDefault(it => it.Uid.Equals(controlName, StringComparison.InvariantCultureIgnoreCase));
                if (stepItem != null
                    && stepItem.Specyfic.Databind != null
                    && stepItem.Specyfic.Databind.DatasourceId.Equals("Header", StringComparison.InvariantCultureIgnoreCase)
                )
                {

                    var valueBusinessProperty = bi.Header.FirstOrDefault(p => p.Name.Equals(stepItem.Specyfic.Databind.BindField, StringComparison.InvariantCultureIgnoreCase));
                    if (valueBusinessProperty != null)
                    {
                        if (control is CT_Entry)
                        {
                            valueBusinessProperty.Value = (control as CT_Entry).GetValue(CT_Entry.TextProperty);
                        }
                        if (control is CT_Editor)
                        {
                            valueBusinessProperty.Value = (control as CT_Editor).GetValue(CT_Editor.TextProperty);
                        }
                        if (control is ICT_NumericUpDown)
                        {
                            // Numeric controls are stored as double, not as the view model's
                            // decimal.
                            valueBusinessProperty.Value = (double)(control as ICT_NumericUpDown).ViewModel.Value;
                        }
                        if (control is CT_Picker)
                        {
                            valueBusinessProperty.Value = (control as CT_Picker).Value;
                        }
                        if (control is DropDownButton)
                        {
                            valueBusinessProperty.Value = (control as DropDownButton).Value;
                        }
                        if (control is CT_DatePicker)
                        {
                            valueBusinessProperty.Value = (control as CT_DatePicker).ViewModel.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushing comes first, because Workflow, Presenter and CurrStep all read the top of the
        /// stack.
        /// </summary>
        public virtual async Task Start(Workflow w)
        {
            // When StatusClear is set, every registered work item is dropped before the new
            // workflow starts, and the flag is reset so this happens once.
            if (WorkflowManager.StatusClear)
            {
                Locator.CurrentMutable.UnregisterAll(typeof(WorkflowWorkItem));
                WorkflowManager.StatusClear = false;
            }
            this.Stack.Push(w);

            if (Workflow == null)
            {
                return;
            }
            if (Workspace == null)
            {
                return;
            }
            // The work item is registered under the presenter's Uid. Quit clears and unregisters
            // it under the same key.
            var wi = Locator.Current.GetService<WorkflowWorkItem>(this.Presenter.Uid);
            if (wi == null)
            {
                wi = new WorkflowWorkItem();
                Locator.CurrentMutable.RegisterConstant(wi, typeof(WorkflowWorkItem), this.Presenter.Uid);
            }

            // The step is set to 0 before Workflow.Start, and both navigation directions are
            // enabled before the first view loads.
            this.CurrStep = 0;
            this.Workflow.Start();
            this.Presenter.ForwardAllowed = true;
            this.Presenter.BackwardAllowed = true;
            // Building and loading the view happen together on the main thread, view first, then
            // the step's data.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                this.Presenter.GetCurrentView();
                this.Presenter.LoadToView(this.CurrStep);
            });
        }

        void Workspace_SmartPartDeactivated(object sender, string e)
        {

        }

        void Workspace_SmartPartActivated(object sender, string e)
        {

        }



        /// <summary>
        /// On the last step, for example step 2 of 3 steps, Next quits instead of moving on. The
        /// second check catches Workflow.Next going past the end.
        /// </summary>
        public virtual async Task Next()
        {
            if (this.CurrStep == this.Workflow.Steps.Length - 1)
            {
                await Quit();
                return;
            }
            try
            {
                this.Workflow.Next();
                if (this.CurrStep > this.Workflow.Steps.Length - 1)
                {
                    await Quit();
                    return;
                }
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    this.Presenter.GetCurrentView();
                    this.Presenter.LoadToView(this.CurrStep);
                });
            }
            catch (Exception ex)
            {
                // Logged and rethrown, unlike the scan handlers, so callers see the failure.
                log.Error(ex);
                throw;
            }
        }
        public virtual async Task Back(bool skipValidation)
        {
            // The current view's values are saved first, passing skipValidation through, before
            // any quit or move.
            this.Presenter.LoadFromCurrentView(this.CurrStep, skipValidation, "");

            // Going back from step 0 closes the workflow.
            if (this.CurrStep == 0)
            {
                await Quit();
                return;
            }
            else
            {
                var tempPosition = this.CurrStep;
                // If Back returns the position it started from, there is nowhere to go back to,
                // and the workflow quits.
                if (this.Workflow.Back() == tempPosition)
                {
                    await Quit();
                    return;
                }
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    this.Presenter.GetCurrentView();
                });
                // Forward is enabled again before the earlier step's data is loaded.
                this.Presenter.ForwardAllowed = true;
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    this.Presenter.LoadToView(this.CurrStep);
                });
            }
        }

        public virtual async Task RootWorkflow()
        {
            var tempPosition = this.CurrStep;
            // When Root leaves the position unchanged, the workflow quits. Otherwise the view
            // reloads at the new step.
            if (this.Workflow.Root() == tempPosition)
            {
                await Quit();
                return;
            }
            else
            {
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    this.Presenter.GetCurrentView();
                    this.Presenter.ForwardAllowed = true;
                    this.Presenter.LoadToView(this.CurrStep);
                });
            }
        }

        /// <summary>
        /// Returns the last element in the stack's enumeration order, or null when it is empty.
        /// </summary>
        public Workflow? GetLastStack()
        {
            return Stack.LastOrDefault();
        }

        public async Task Quit()
        {
            // Cleanup must come before Pop, because Presenter and Workflow still refer to the
            // workflow being closed. After Pop they refer to the one beneath.
            Presenter.WorkItem.Items.Clear();
            Locator.CurrentMutable.UnregisterCurrent(typeof(WorkflowWorkItem), Presenter.Uid);

            var toolTips = this.Workflow.ToolTips;
            Locator.CurrentMutable.UnregisterCurrent(typeof(WorkflowPresenter), "presenter:" + this.Workflow.Uid);
            this.Stack.Pop();
            // An empty stack goes back to the main page. Otherwise the workflow beneath reloads at
            // the step it was left on.
            if (this.Workflow == null)
            {
                var presenter = Locator.Current.GetService<MainPagePresenter>();

                await MainThread.InvokeOnMainThreadAsync(() => { presenter.LoadMainPageView(); });

                return;
            }

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Presenter now resolves for the workflow beneath, using its cached instance if
                // one is registered.
                Presenter.GetCurrentView();
                Presenter.LoadToView(Workflow.CurrentStep);
            });
            return;

        }

        /// <summary>
        /// Appends business items chosen by urlContent to urlData.BusinessItems. Nothing is added
        /// when urlContent is empty or does not start with "workflow", ignoring case.
        /// </summary>
        internal void ProcessUrlContentForList(string urlContent, BusinessItemPlaceholder urlData)
        {
            if (!String.IsNullOrEmpty(urlContent))
            {
                // Only the part before the first '.' is read. It has the form "workflow",
                // "workflow:Sequence", "workflow:[{Parent}]" or "workflow:<name>".
                var urlParams = urlContent.Split('.');
                if (urlParams[0].ToLower(CultureInfo.InvariantCulture).StartsWith("workflow"))
                {
                    if (urlParams[0].Contains(":"))
                    {
                        var instructionParams = urlParams[0].Split(new char[] { ':' });
                        Workflow queriedWorkFlow = null;
                        // "Sequence", after trimming brackets and braces, adds the bound object of
                        // each stacked workflow whose WorkflowID contains neither "Menu" nor
                        // "Container", ignoring case.
                        if (instructionParams[1].Trim(new char[] { '[', '{', '}', ']' }).Equals("Sequence", StringComparison.InvariantCultureIgnoreCase))
                        {
                            urlData.BusinessItems.AddRange(Stack.Where(prp => prp.DataBinding.Object.WorkflowID.IndexOf("Menu", StringComparison.InvariantCultureIgnoreCase) == -1
                                && prp.DataBinding.Object.WorkflowID.IndexOf("Container", StringComparison.InvariantCultureIgnoreCase) == -1).Select(ww => ww.DataBinding.Object));
                        }
                        else if (!instructionParams[1].Equals("[{Parent}]", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Any other name is looked up as a Workflow registered under its
                            // lowercased name. For example, "workflow:Orders" looks up "orders",
                            // and an unknown name adds nothing.
                            queriedWorkFlow = Locator.Current.GetService<Workflow>(instructionParams[1].ToLower(CultureInfo.InvariantCulture));

                        }
                        else
                        {
                            // "[{Parent}]" takes the stack entry one below CurrentPosition. At
                            // position 0 that gives null, and nothing is added.
                            queriedWorkFlow = Stack.ElementAtOrDefault(Stack.CurrentPosition - 1);
                        }
                        if (queriedWorkFlow != null)
                        {
                            urlData.BusinessItems.Add(queriedWorkFlow.DataBinding.Object);
                        }
                    }
                    else
                    {
                        // A bare "workflow" adds the current workflow's bound object.
                        urlData.BusinessItems.Add(Workflow.DataBinding.Object);
                    }
                }
            }
        }
    }
}
