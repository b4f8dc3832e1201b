/*
 * Represents one row of up to three tiles in the grid layout of the start menu.
 * StartGridMenuBuilder fills each slot through the Set methods, which take a slot number from 1 to
 * 3 and ignore any other number. When a tile is tapped, its command registers the tile's title and
 * icon as the current workflow, unless the row is in a submenu. It then runs the slot's actions in
 * order on a background task through ActionsService. The static GlobalTaskLock and the progress
 * bar surround the run, so a tap that arrives while another run is active is ignored.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Factory.Mappers;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.UI.AppDescription;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using NLog;
using Splat;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public class StartGridGridDataRow
    {
        /// <summary>
        /// When true, RegisterWorkflowTitle does nothing, so the title and icon set from the parent
        /// menu stay in place.
        /// </summary>
        public bool IsSubmenu { get; set; }
        private static readonly Logger log = LogManager.GetLogger("StartGridGridDataRow");
        /// <summary>
        /// All three slots start hidden; only the slots that the builder fills get shown, so a
        /// final row can show one or two tiles.
        /// </summary>
        public StartGridGridDataRow()
        {
            this.Item1Visible = false;
            this.Item2Visible = false;
            this.Item3Visible = false;
        }

        /// <summary>
        /// Slot numbers outside 1 to 3 fall to the default branch and are silently dropped;
        /// SetImage, SetVisibility and SetActions follow the same rule.
        /// </summary>
        public void SetTitle(string title, int itemNumber)
        {
            switch (itemNumber)
            {
                case 1:

                    Title1 = title;
                    break;
                case 2:

                    Title2 = title;
                    break;
                case 3:

                    Title3 = title;
                    break;
                default:

                    break;
            }
        }

        public void SetImage(string image, int itemNumber)
        {
            switch (itemNumber)
            {
                case 1:

                    Image1 = image;
                    break;
                case 2:

                    Image2 = image;
                    break;
                case 3:

                    Image3 = image;
                    break;
                default:

                    break;
            }
        }

        public void SetVisibility(bool isVisible, int itemNumber)
        {
            switch (itemNumber)
            {
                case 1:

                    Item1Visible = isVisible;
                    break;
                case 2:

                    Item2Visible = isVisible;
                    break;
                case 3:

                    Item3Visible = isVisible;
                    break;
                default:

                    break;
            }
        }

        public void SetActions(ActionDescription[] actions, int itemNumber)
        {
            switch (itemNumber)
            {
                case 1:

                    Actions1 = actions;
                    break;
                case 2:

                    Actions2 = actions;
                    break;
                case 3:

                    Actions3 = actions;
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// Returns the image of the given slot, or an empty string for a slot number outside 1 to
        /// 3.
        /// </summary>
        private string GetImage(int itemNr)
        {
            string result = string.Empty;
            switch (itemNr)
            {
                case 1:

                    result = Image1;
                    break;
                case 2:

                    result = Image2;
                    break;
                case 3:

                    result = Image3;
                    break;
                default:

                    break;
            }
            return result;
        }


        public string Title1 { get; set; }
        public string Title2 { get; set; }
        public string Title3 { get; set; }
        public string Image1 { get; set; }
        public string Image2 { get; set; }
        public string Image3 { get; set; }
        public ActionDescription[] Actions1 { get; set; }
        public ActionDescription[] Actions2 { get; set; }
        public ActionDescription[] Actions3 { get; set; }
        public bool Item1Visible { get; set; }
        public bool Item2Visible { get; set; }
        public bool Item3Visible { get; set; }


        /// <summary>
        /// Expression-bodied, so every read of the property creates a new Command bound to the same
        /// handler.
        /// </summary>
        public ICommand Item1Command => new Command(RunItem1Action);
        public ICommand Item2Command => new Command(RunItem2Action);
        public ICommand Item3Command => new Command(RunItem3Action);

        /// <summary>
        /// Tile 1 handler; async void, so errors inside the try are logged here, and the caller
        /// awaits nothing.
        /// </summary>
        private async void RunItem1Action()
        {
            // Another tile's run is still active, so this tap is dropped rather than queued.
            if (GlobalTaskLock.TaskInRun == true)
                return;

            ActionsService service = Locator.Current.GetService<ActionsService>();

            // The progress bar is started on the main thread before the lock is taken.
            await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StartProgressBar);
            GlobalTaskLock.TaskInRun = true;
            try
            {
                // The title and icon are recorded on the main thread before any action runs, so
                // that a submenu built by an action can read them.
                await MainThread.InvokeOnMainThreadAsync(() => { this.RegisterWorkflowTitle(this.Title1, 1); });
                // Snapshot of the full sequence, passed along with each single action so the
                // handler can see the whole list.
                var allActions = this.GetActions(1).ToList();

                // Runs the loop on the thread pool; each action is awaited before the next starts,
                // so the actions run in array order.
                await Task.Run(async () =>
                {
                    foreach (ActionDescription action in this.GetActions(1))
                    {
                        // A clone is processed instead of the stored entry, so
                        // ProcessActionParameters works on a separate object on each tap.
                        var itemToProcess = action.Clone() as ActionDescription;
                        PresenterTools.ProcessActionParameters(this, itemToProcess);
                        await service.HandleAction(itemToProcess, allActions);
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; the remaining actions in the loop are
                // skipped.
                log.Error(ex, ex.Message);
            }
            finally
            {
                // The lock is released before the progress bar stops, even when an action threw.
                GlobalTaskLock.TaskInRun = false;
                await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StopProgressBar);
            }
        }

        /// <summary>
        /// Same flow as slot 1, except that a clone that is not an ActionDescription comes back
        /// null from the cast and is skipped.
        /// </summary>
        private async void RunItem2Action()
        {
            if (GlobalTaskLock.TaskInRun == true)
                return;
            ActionsService service = Locator.Current.GetService<ActionsService>();

            await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StartProgressBar);
            GlobalTaskLock.TaskInRun = true;
            try
            {
                await MainThread.InvokeOnMainThreadAsync(() => { this.RegisterWorkflowTitle(this.Title2, 2); });
                var allActions = this.GetActions(2).ToList();

                await Task.Run(async () =>
                {
                    foreach (ActionDescription action in this.GetActions(2))
                    {
                        var itemToProcess = action.Clone() as ActionDescription;
                        if (itemToProcess != null)
                        {
                            PresenterTools.ProcessActionParameters(this, itemToProcess);
                            await service.HandleAction(itemToProcess, allActions);
                        }
                    }
                });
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

        /// <summary>
        /// Same flow as slot 2, applied to the third slot's title and actions.
        /// </summary>
        private async void RunItem3Action()
        {
            if (GlobalTaskLock.TaskInRun == true)
                return;
            ActionsService service = Locator.Current.GetService<ActionsService>();

            await MainThread.InvokeOnMainThreadAsync(ProgressBarController.StartProgressBar);
            GlobalTaskLock.TaskInRun = true;
            try
            {
                await MainThread.InvokeOnMainThreadAsync(() => { this.RegisterWorkflowTitle(this.Title3, 3); });
                var allActions = this.GetActions(3).ToList();
                await Task.Run(async () =>
                {
                    foreach (ActionDescription action in this.GetActions(3))
                    {
                        var itemToProcess = action.Clone() as ActionDescription;
                        if (itemToProcess != null)
                        {
                            PresenterTools.ProcessActionParameters(this, itemToProcess);
                            await service.HandleAction(itemToProcess, allActions);
                        }
                    }
                });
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

        /// <summary>
        /// Returns null for a slot number outside 1 to 3 or for a slot whose actions were never
        /// set.
        /// </summary>
        private ActionDescription[] GetActions(int itemNr)
        {
            ActionDescription[] result = null;
            switch (itemNr)
            {
                case 1:
                    result = Actions1;
                    break;
                case 2:
                    result = Actions2;
                    break;
                case 3:
                    result = Actions3;
                    break;
                default:
                    break;
            }
            return result;
        }


        /// <summary>
        /// Shares the tapped tile's title and icon through a single WorkflowTitleData. It is
        /// registered as a Splat constant on first use, and later calls overwrite the fields of
        /// that same instance.
        /// </summary>
        private void RegisterWorkflowTitle(string workflowName, int itemNr)
        {
            if (this.IsSubmenu)
                return;
            var data = Locator.Current.GetService<WorkflowTitleData>();

            if (data == null)
            {
                data = new WorkflowTitleData();
                Locator.CurrentMutable.RegisterConstant<WorkflowTitleData>(data, null);
            }

            data.Title = workflowName;
            // Read back by StartGridMenuBuilder as the submenu section title and as the fallback
            // icon for submenu items that have none of their own.
            data.SubMenuIcon = GetImage(itemNr);
        }





    }
}
