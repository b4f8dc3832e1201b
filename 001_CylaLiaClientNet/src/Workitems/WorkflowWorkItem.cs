using CylaLia.Client.Net.UI.AppDescription;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.Workitems;

/// <summary>
/// The actions of the controls drawn for the current step, by control name (case ignored). The
/// presenter fills it when it draws a step; bottom-bar buttons and list rows look their actions up
/// here.
/// </summary>
public class WorkflowWorkItem
{
    public Dictionary<string, List<ActionDescription>> Items { get; } = new(StringComparer.InvariantCultureIgnoreCase);

    public void Add(string controlName, IEnumerable<ActionDescription> actions)
    {
        if (!Items.TryGetValue(controlName, out var list))
        {
            list = new List<ActionDescription>();
            Items[controlName] = list;
        }
        list.AddRange(actions);
    }

    /// <summary>
    /// An unknown control has no actions.
    /// </summary>
    public IEnumerable<ActionDescription> Get(string controlName)
    {
        return Items.TryGetValue(controlName, out var list) ? list : Enumerable.Empty<ActionDescription>();
    }
}
