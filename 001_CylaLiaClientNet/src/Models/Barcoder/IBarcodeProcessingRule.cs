/*
 * Declares a barcode processing rule contract whose JSON handling is set by a
 * JsonInterfaceConverter attribute naming InterfaceConverter for this interface. A rule carries a
 * name, an enabled flag, a stop-on-failure flag, a rule type, a calculated flag, drag-and-drop
 * state flags, and input and output variable collections with their allowed counts.
 */
using CylaLia.Client.Net.JsonTools;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;

namespace CylaLia.Client.Net.Models.Barcoder
{
    [JsonInterfaceConverter(typeof(InterfaceConverter<IBarcodeProcessingRule>))]
    public interface IBarcodeProcessingRule
    {
        String Name { get; set; }
        Boolean Enabled { get; set; }
        Boolean StopProcessingNextOnFailure { get; set; }
        BarcodeRuleTypeEnum RuleType { get; set; }
        Boolean Calculated { get; set; }

        // drag and drop
        Boolean IsBeingDragged { get; set; }
        Boolean IsBeingDraggedOver { get; set; }

        AllowedBarcodeVariablesCountEnum AllowedInputVariables { get; set; }
        AllowedBarcodeVariablesCountEnum AllowedOutputVariables { get; set; }

        ObservableCollection<BarcodeVariable> InputVariables { get; set; }

        ObservableCollection<BarcodeVariable> OutputVariables { get; set; }
    }
}
