/*
 * Lists row template layouts; Default is zero, and the others name their controls.
 */
namespace CylaLia.Client.Net.UI.AppDescription
{
    public enum RowTemplateEnum
    {
        Default,
        FourLabels,
        LabelImageButtonEntry,
        LabelImageButtonNum,
        LabelImageButtonNumBig,
        TwoControls,
        ImageButtonNumEntry
    }
}
