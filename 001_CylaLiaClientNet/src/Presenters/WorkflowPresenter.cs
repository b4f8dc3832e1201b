/*
 * Holds part of a workflow presenter's state (forward and backward navigation flags, a refresh
 * flag, weight-scale values) and resolves the workflow service and this workflow's work item from
 * the Splat locator.
 */
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.Workitems;
using MauiPopup;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.VisualBasic;
using NLog;
using Splat;

namespace CylaLia.Client.Net.Presenters
{
    public partial class WorkflowPresenter
    {
        private bool m_forwardAllowed;
        private bool m_backwardAllowed;
        private readonly object lockObject = new object();
        private bool _refresh = true;
        public WorkflowPresenter()
        {
        }
        public string Uid { get; set; }
        public bool ReloadNextView { get; set; }
        private WorkflowsService WorkflowService => Locator.Current.GetService<WorkflowsService>();
        /// <summary>
        /// Looked up again on every access with Uid as the Splat contract, so the work item
        /// returned follows Uid's current value.
        /// </summary>
        internal WorkflowWorkItem WorkItem => Locator.Current.GetService<WorkflowWorkItem>(Uid);

        private bool WeightScaleCalculate = false;
        private decimal WeightScaleStableWeight;
    }
}
