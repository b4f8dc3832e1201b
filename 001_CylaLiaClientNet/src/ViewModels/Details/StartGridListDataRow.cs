/*
 * One entry of the start menu in list layout. Its command records the entry as the current
 * workflow, unless it is in a submenu, then clones each action, fills in its parameters and awaits
 * ActionsService.HandleAction in order. It does this on the calling thread, with no GlobalTaskLock
 * check and no progress bar.
 */
using System;
using CylaLia.Client.Net.Factory.Mappers;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Presenters;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System.Linq;
using Splat;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public class StartGridListDataRow
    {
        public string Title { get; set; }
        public string Image { get; set; }
        public ActionDescription[] Actions { get; set; }

        public bool IsSubmenu { get; set; }

        /// <summary>
        /// A new Command is created on each read of this property.
        /// </summary>
        public ICommand ItemCommand => new Command(RunItemAction);

        private async void RunItemAction()
        {
            ActionsService service = Splat.Locator.Current.GetService<ActionsService>();

            RegisterWorkflowTitle();
            // The full list goes with each cloned action so the handler sees the whole sequence.
            var allActions = this.Actions.ToList();

            foreach (ActionDescription action in this.Actions)
            {
                var itemToProcess = action.Clone() as ActionDescription;
                PresenterTools.ProcessActionParameters(this, itemToProcess);
                await service.HandleAction(itemToProcess,allActions);
            }
        }

        private void RegisterWorkflowTitle()
        {
            // In a submenu, the title and icon from the parent menu entry are kept.
            if (this.IsSubmenu)
                return;
            var data = Splat.Locator.Current.GetService<WorkflowTitleData>();

            if (data == null)
            {
                data = new WorkflowTitleData();
                Splat.Locator.CurrentMutable.RegisterConstant<WorkflowTitleData>(data, null);
            }

            data.Title = Title;
            data.SubMenuIcon = Image;
        }

    }
}
