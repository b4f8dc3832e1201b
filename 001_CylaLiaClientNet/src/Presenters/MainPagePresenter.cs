using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Factory;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using NLog;
using Splat;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.Presenters
{
    /// <summary>
    /// Loads the application description from the server and shows its startup form (the main
    /// menu) on MainPage. One instance is registered in Splat at start-up.
    /// </summary>
    public class MainPagePresenter
    {
        /// <summary>
        /// Relative to the serverAddress setting; the reply is the Application XML.
        /// </summary>
        public const string ApplicationDescriptionUrl = "api/Application/GetApplicationDescription";

        private static readonly Logger log = LogManager.GetLogger("MainPagePresenter");

        public MainPagePresenter()
        {
            ReloadMainForm.Manager.ReloadMainFormEvent += OnReloadMainForm;
        }

        /// <summary>
        /// Runs off the UI thread. Fetches and reads the description, registers it in Splat before
        /// anything reads it, and runs its initialization actions. False when the description could
        /// not be had (the reason is shown).
        /// </summary>
        public bool InitializeCtApp()
        {
            var connection = Locator.Current.GetService<ServerConnection>();
            var result = connection.Get(ApplicationDescriptionUrl);
            if (result.StatusCode != HttpStatusCode.OK || string.IsNullOrEmpty(result.ResponseContent))
            {
                log.Error($"Application description: {result.StatusCode} {result.ResponseContent}");
                Locator.Current.GetService<IMessage>().ShowMessageWindow("Error", string.IsNullOrEmpty(result.ResponseContent) ? "Error when getting application description" : result.ResponseContent, "OK").Wait();
                return false;
            }

            CT_Application ctApp;
            using (var reader = new StringReader(result.ResponseContent))
            {
                ctApp = (CT_Application)new XmlSerializer(typeof(CT_Application)).Deserialize(reader);
            }
            var numberFormat = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            numberFormat.NumberDecimalDigits = ctApp.QuantityPrecision;
            ctApp.QtyNumberFormatInfo = numberFormat;
            if (ctApp.ClientTimeOutSecond > 0)
            {
                connection.SetTimeOut(ctApp.ClientTimeOutSecond);
            }

            Locator.CurrentMutable.UnregisterAll<CT_Application>();
            Locator.CurrentMutable.RegisterConstant(ctApp, typeof(CT_Application));
            // ControlFactory keeps its own copy, read when the class is first used; a reload must
            // replace it.
            ControlFactory.CTApp = ctApp;

            var actions = ctApp.Initialization?.InitializationActions;
            if (actions != null)
            {
                var actionsService = Locator.Current.GetService<ActionsService>();
                var allActions = actions.ToList();
                foreach (var action in allActions)
                {
                    var clone = (ActionDescription)action.Clone();
                    PresenterTools.ProcessActionParameters(this, clone);
                    actionsService.HandleAction(clone, allActions).GetAwaiter().GetResult();
                }
            }
            return true;
        }

        /// <summary>
        /// UI thread. Clears the page and shows the startup form as the top-level menu, unless an
        /// initialization action has already opened a workflow.
        /// </summary>
        public void LoadMainPageView()
        {
            if (Locator.Current.GetService<WorkflowStack>()?.Current != null)
            {
                return;
            }
            Locator.Current.GetService<MainPageController>().ClearAllAndHide();

            var form = Locator.Current.GetService<CT_Application>()?.Forms?.FirstOrDefault(f => f.Startup);
            if (form == null)
            {
                log.Error("Application description has no startup form");
                return;
            }
            var startGrid = new CT_StartGrid(form.Items ?? Array.Empty<Item>(), false, null);
            startGrid.ViewModel.BuildSections();
            Locator.Current.GetService<VerticalStackLayout>().Children.Add(startGrid);
        }

        /// <summary>
        /// After a re-login as another user, or to another server or database, the open and cached
        /// workflows belong to the old session: they are dropped and the description is loaded
        /// again.
        /// </summary>
        private async void OnReloadMainForm()
        {
            try
            {
                WorkflowManager.ClearWorkFlows();
                WorkflowsService.RemoveFromRootWorkItem();
                var navigation = Locator.Current.GetService<INavigation>();
                await MainThread.InvokeOnMainThreadAsync(() => navigation.PopAsync());
                if (await Task.Run(InitializeCtApp))
                {
                    await MainThread.InvokeOnMainThreadAsync(LoadMainPageView);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, ex.Message);
            }
        }
    }
}
