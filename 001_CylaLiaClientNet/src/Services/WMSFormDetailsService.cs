/*
 * Builds a CurrentFormData snapshot of the active workflow: its name, current step name, WMS
 * transaction and business-item properties, plus the URLs of the scanner action matched to the
 * step. BarcoderService reads this data in GetCurrentDecoder, RunTestWithBusinessItem and
 * GetSupportedScanningSegments.
 */
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Models.Barcoder.FormData;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.UI.Workflows;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.Services;

public class WMSFormDetailsService
{     
    public async Task<CurrentFormData> GetCurrentWMSFormDetails(bool skipBOProperties=false)
    {
        var workflowService = Splat.Locator.Current.GetService<WorkflowsService>();
        // Without a registered WorkflowsService, an empty snapshot is returned instead of failing
        // on a null service.
        if (workflowService == null) return new CurrentFormData();
        var workflow = workflowService.Workflow;
        var formData = new CurrentFormData();
        formData.WorkflowName = workflow.Name;
        var stepNumber = workflow.CurrentStep;
        formData.WorkflowStepName = workflow.Steps[stepNumber].Name;
        var bitem = workflow.DataBinding.Object;
        if (bitem != null)
        {
            // The indexer is read only when the property exists, so an item without TransactionWMS
            // keeps the snapshot's default transaction.
            if (bitem.Header.Exists(pr => pr.Name.Equals("TransactionWMS")))
            {
                formData.WMSTransaction = (TransactionWMS)bitem["TransactionWMS"];
            }
            // Setting skipBOProperties leaves both BOProperties and BItem unset.
            if (!skipBOProperties)
            {
                formData.BOProperties = bitem.Header.Select(prop =>
                {
                    var newProp = new SimpleDataObject();
                    newProp.Name = prop.Name;
                    newProp.Value = prop.Value?.ToString();
                    return newProp;
                }).ToList();
                formData.BItem = bitem;
            }
        }
        if(workflow.ScannerActions != null)
        {
            // Only the scanner action whose name equals the step name, ignoring case, is used. The
            // segments URL is that action's URL with "/GetSupportedScanningSegments" appended.
            var scannerAction = workflow.ScannerActions.Where(a => a.Name.Equals(formData.WorkflowStepName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (scannerAction != null)
            {
                formData.FirstScannerActionURL = scannerAction.Url;
                formData.ScannerSupportedSegmentsUrl = scannerAction.Url + "/GetSupportedScanningSegments";
            }
        }
        return formData;
    }
}
