/*
 * Places one Item at a row and column in a grid, with a row id and a template; new instances start
 * at row 0, column 0, with MaxRows and MaxColumns of 1.
 */
namespace CylaLia.Client.Net.UI.AppDescription;

public class ControlsRow
{
    public ControlsRow()
    {
        Row = 0;
        MaxRows = 1;
        Column = 0;
        MaxColumns = 1;
        RowTemplate = RowTemplateEnum.Default;
    }

    public Item Item { get; set; }
    public int Row { get; set; }
    public int MaxRows { get; set; }
    public int Column { get; set; }
    public int MaxColumns { get; set; }
    public System.Guid RowId { get; set; }
    public RowTemplateEnum RowTemplate { get; set; }
}
