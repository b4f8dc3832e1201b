using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.UI.AppDescription;
using System;
using System.Linq;

namespace CylaLia.Client.Net.UI.Workflows;

/// <summary>
/// A server workflow, read from JSON: its steps (screens), the business item they edit, the
/// scanner actions per step and the tooltip buttons. CurrentStep is the index of the shown step.
/// </summary>
public class Workflow : ICloneable
{
    public string Uid { get; set; }
    public string Name { get; set; }
    public int CurrentStep { get; set; }
    public Step[] Steps { get; set; }
    public ActionDescription[] ScannerActions { get; set; }
    public DataBinding DataBinding { get; set; }
    public Item[] ToolTips { get; set; }

    public void Start()
    {
        CurrentStep = 0;
    }

    /// <summary>
    /// May move past the last step; the caller checks the index against Steps.
    /// </summary>
    public void Next()
    {
        CurrentStep++;
    }

    /// <summary>
    /// Returns the new step index; on the first step it stays 0, which tells the caller there is
    /// nothing to go back to.
    /// </summary>
    public int Back()
    {
        if (CurrentStep > 0)
            CurrentStep--;
        return CurrentStep;
    }

    /// <summary>
    /// Returns to the first step; the caller compares the result with the old index.
    /// </summary>
    public int Root()
    {
        CurrentStep = 0;
        return CurrentStep;
    }

    /// <summary>
    /// Deep copy: the business item, steps, scanner actions and tooltips get their own instances,
    /// so a copy handed out from the cache never writes into the cached master.
    /// </summary>
    public object Clone()
    {
        var clone = (Workflow)MemberwiseClone();
        if (DataBinding != null)
            clone.DataBinding = new DataBinding { Object = DataBinding.Object?.Clone() as BusinessItem };
        clone.Steps = Steps?.Select(s => (Step)s.Clone()).ToArray();
        clone.ScannerActions = ScannerActions?.Select(a => (ActionDescription)a.Clone()).ToArray();
        clone.ToolTips = ToolTips?.Select(t => (Item)t.Clone()).ToArray();
        return clone;
    }
}
