/*
 * Holds up to five numbered bottom-bar buttons and one optional highlighted button, each stored as
 * a control name, a title and an image, and turns a tap on any of them into a run of workflow
 * actions. Callers fill the row through AddItem and AddHighlightedItem. The numbered slot is
 * chosen by the running AddedItemsCount, and BottomBarTemplateSelector later reads that count and
 * IsHighlightedItemAdded to pick a layout. Each ItemNCommand calls RunItemAction with its slot
 * number. RunItemAction looks up the stored control name, fetches the actions for it and hands
 * them to the current workflow presenter, while the shared GlobalTaskLock flag and a progress bar
 * mark the work as busy.
 */
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.General;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.Workitems;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CylaLia.Client.Net.UI.AppDescription;
using Command = Microsoft.Maui.Controls.Command;
using NLog;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public class BottomBarDataRow
    {
        /// <summary>
        /// Titles and images start as empty strings, but the CTControlName properties are left
        /// null; RunItemAction treats both null and empty names as an unused slot and does nothing.
        /// </summary>
        public BottomBarDataRow()
        {
            AddedItemsCount = 0;
            IsHighlightedItemAdded = false;
            Image1 = string.Empty;
            Image2 = string.Empty;
            Image3 = string.Empty;
            Image4 = string.Empty;
            Image5 = string.Empty;
            Title1 = string.Empty;
            Title2 = string.Empty;
            Title3 = string.Empty;
            Title4 = string.Empty;
            Title5 = string.Empty;
            TitleHighlighted = string.Empty;
            ImageHighlighted = string.Empty;
        }

        public string TitleHighlighted { get; set; }
        public string Title1 { get; set; }
        public string Title2 { get; set; }
        public string Title3 { get; set; }
        public string Title4 { get; set; }
        public string Title5 { get; set; }
        public string ImageHighlighted { get; set; }
        public string Image1 { get; set; }
        public string Image2 { get; set; }
        public string Image3 { get; set; }
        public string Image4 { get; set; }
        public string Image5 { get; set; }
        public string CTControlNameHighlighted { get; set; }
        public string CTControlName1 { get; set; }
        public string CTControlName2 { get; set; }
        public string CTControlName3 { get; set; }
        public string CTControlName4 { get; set; }
        public string CTControlName5 { get; set; }
        /// <summary>
        /// Number of numbered items added so far. It doubles as the slot index for the next AddItem
        /// and as the layout key for the template selector; the highlighted item is not counted.
        /// </summary>
        public int AddedItemsCount;
        public bool IsHighlightedItemAdded;

        /// <summary>
        /// Shared by every row; only RunItemAction writes to it, and only when an action fails.
        /// </summary>
        private static Logger log = LogManager.GetLogger("BottomBarDataRow");

        /// <summary>
        /// The count is incremented first, so the first call fills slot 1 and the fifth fills slot
        /// 5. A sixth call still raises AddedItemsCount to 6, but the three setters match no case
        /// and store nothing.
        /// </summary>
        public void AddItem(string CTControlName, string title, string image)
        {
            AddedItemsCount++;
            SetCTControlName(AddedItemsCount, CTControlName);
            SetTitle(AddedItemsCount, title);
            SetImage(AddedItemsCount, image);
        }

        /// <summary>
        /// Fills the separate highlighted slot without touching AddedItemsCount and prefixes the
        /// image name, so an image "scan.png" is stored as "blue_scan.png". A second call
        /// overwrites the first.
        /// </summary>
        public void AddHighlightedItem(string CTControlName, string title, string image)
        {
            IsHighlightedItemAdded = true;
            CTControlNameHighlighted = CTControlName;
            TitleHighlighted = title;
            ImageHighlighted = $"blue_{image}";
        }

        /// <summary>
        /// SetImage, SetTitle and SetCTControlName share one pattern: the count selects a property
        /// from 1 to 5, and any other value is ignored.
        /// </summary>
        private void SetImage(int addedItemsCount, string image)
        {
            switch (addedItemsCount)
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
                case 4:
                    Image4 = image;
                    break;
                case 5:
                    Image5 = image;
                    break;
            }
        }

        private void SetTitle(int addedItemsCount, string title)
        {
            switch (addedItemsCount)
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
                case 4:
                    Title4 = title;
                    break;
                case 5:
                    Title5 = title;
                    break;
            }
        }

        private void SetCTControlName(int addedItemsCount, string cTControlName)
        {
            switch (addedItemsCount)
            {
                case 1:
                    CTControlName1 = cTControlName;
                    break;
                case 2:
                    CTControlName2 = cTControlName;
                    break;
                case 3:
                    CTControlName3 = cTControlName;
                    break;
                case 4:
                    CTControlName4 = cTControlName;
                    break;
                case 5:
                    CTControlName5 = cTControlName;
                    break;
            }
        }


        /// <summary>
        /// Each read of an ItemNCommand property builds a new Command bound to a fixed slot number;
        /// the number, not the command object, links a button to its stored control name.
        /// </summary>
        public System.Windows.Input.ICommand Item1Command
        {
            get { return new Command(new Action(() => RunItemAction(1))); }
        }

        public System.Windows.Input.ICommand Item2Command
        {
            get { return new Command(new Action(() => RunItemAction(2))); }
        }

        public System.Windows.Input.ICommand Item3Command
        {
            get { return new Command(new Action(() => RunItemAction(3))); }
        }

        public System.Windows.Input.ICommand Item4Command
        {
            get { return new Command(new Action(() => RunItemAction(4))); }
        }

        public System.Windows.Input.ICommand Item5Command
        {
            get { return new Command(new Action(() => RunItemAction(5))); }
        }

        /// <summary>
        /// -1 marks the highlighted slot, which RunItemAction resolves to CTControlNameHighlighted
        /// instead of calling GetControlName.
        /// </summary>
        public System.Windows.Input.ICommand ItemHighlightedCommand
        {
            get { return new Command(new Action(() => RunItemAction(-1))); }
        }

        /// <summary>
        /// async void because it is started from a Command action; exceptions from the workflow are
        /// caught below rather than escaping to the caller.
        /// </summary>
        private async void RunItemAction(int actionNr)
        {
            // A busy flag shared across rows: while any action started here is running, further
            // taps return at once without queueing.
            if (GlobalTaskLock.TaskInRun)
                return;

            string controlName = string.Empty;
            if (actionNr != -1)
                controlName = GetControlName(actionNr);
            else
                controlName = this.CTControlNameHighlighted;

            // Covers slots that were never filled, the highlighted slot when AddHighlightedItem
            // was not called, and numbers outside 1 to 5.
            if (string.IsNullOrEmpty(controlName))
                return;

            var MessageDialog = Splat.Locator.Current.GetService<CylaLia.Client.Net.Dialogs.IMessage>();
            var workflowsService = Splat.Locator.Current.GetService<WorkflowsService>();
            var presenter = workflowsService.Presenter;
            // The work item is resolved by the presenter's Uid, so the actions come from whichever
            // workflow the WorkflowsService currently presents.
            var wi = Splat.Locator.Current.GetService<WorkflowWorkItem>(presenter.Uid);
            try
            {
                // The exception is stored with a code so that one switch after the try reports it.
                // The catches run from most to least specific: 1 is a WebException, 2 is a
                // PropertyNotSetException, 3 is every other failure, and 0 means success.
                var errorType = 0;
                Exception caughtException = null;
                try
                {
                    // Starting the progress bar and unfocusing the control are UI work, so they
                    // are marshalled to the main thread before the background run starts.
                    await MainThread.InvokeOnMainThreadAsync(() => ProgressBarController.StartProgressBar());
                    await MainThread.InvokeOnMainThreadAsync(() => WorkflowPresenter.UnfocusNumericUpDownControl());

                    GlobalTaskLock.TaskInRun = true;

                    // Fetching and handling the actions runs on a pool thread. Awaiting it keeps
                    // the finally block from clearing the busy flag until HandleActions completes.
                    await Task.Run(async () =>
                    {
                        var actions = wi.Get(controlName);
                        await presenter.HandleActions(this, MessageDialog, actions.ToList());
                    });
                }
                catch (WebException e)
                {
                    caughtException = e;
                    errorType = 1;
                }
                catch (PropertyNotSetException e)
                {
                    caughtException = e;
                    errorType = 2;
                }
                catch (Exception e)
                {
                    caughtException = e;
                    errorType = 3;
                }

                switch (errorType)
                {
                    case 1:
                        WebException exep = (WebException)caughtException;
                        try
                        {
                            log.Error("Error on request:");
                            log.Error(exep);
                            // The exception message is the fallback; when the server sent a
                            // response, its body text replaces the message shown to the user.
                            string msg = exep.Message;
                            if (exep.Response != null)
                            {
                                using (var respStream = new System.IO.StreamReader(exep.Response.GetResponseStream()))
                                {
                                    msg = respStream.ReadToEnd();
                                }
                                exep.Response.Close();
                            }
                            log.Error(msg);
                            await MessageDialog.ShowMessageWindow("Error", msg, "OK");
                        }
                        catch (Exception ex2)
                        {
                            // If reading the response or showing the dialog fails, that failure is
                            // only logged together with the slot number and control name, and no
                            // dialog appears.
                            log.Error(ex2.ToFullString());
                            log.Error($"Action: {actionNr}, Control Name: {controlName}");
                        }
                        break;

                    case 2:
                        // The exception's own message is not shown; the user always sees the same
                        // fixed text for this case.
                        await MessageDialog.ShowMessageWindow("Error", "Required fields are empty", "OK");
                        break;

                    case 3:
                        Exception ex = caughtException;
                        log.Error(ex.ToFullString());
                        log.Error($"Action: {actionNr}, Control Name: {controlName}");
                        // Any other exception is logged in full with the slot and control name,
                        // and only its Message reaches the dialog.
                        await MessageDialog.ShowMessageWindow("Error", ex.Message, "OK");
                        break;
                }
            }
            finally
            {
                // Runs on success and on every error path, after any error dialog call has been
                // awaited, so the busy flag and progress bar stay on until then.
                GlobalTaskLock.TaskInRun = false;
                await MainThread.InvokeOnMainThreadAsync(() => ProgressBarController.StopProgressBar());
            }
        }

        /// <summary>
        /// Maps slot numbers 1 to 5 to their stored control names. An unfilled slot yields null,
        /// and any other number yields an empty string.
        /// </summary>
        private string GetControlName(int actionNr)
        {
            string controlName = string.Empty;
            switch (actionNr)
            {
                case 1:
                    controlName = CTControlName1;
                    break;

                case 2:
                    controlName = CTControlName2;
                    break;

                case 3:
                    controlName = CTControlName3;
                    break;

                case 4:
                    controlName = CTControlName4;
                    break;

                case 5:
                    controlName = CTControlName5;
                    break;
            }
            return controlName;
        }
    }
}
