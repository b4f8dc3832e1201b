using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.UI.Workflows;

/// <summary>
/// The open workflows, root first. Unlike Stack&lt;T&gt; it enumerates from the root (index 0) to
/// the current workflow, so the parent of the current one is at CurrentPosition - 1.
/// </summary>
public class WorkflowStack : IEnumerable<Workflow>
{
    private readonly List<Workflow> _workflows = new();

    /// <summary>
    /// Null when no workflow is open.
    /// </summary>
    public Workflow Current => _workflows.LastOrDefault();

    /// <summary>
    /// Index of Current; -1 when empty.
    /// </summary>
    public int CurrentPosition => _workflows.Count - 1;

    public void Push(Workflow workflow)
    {
        _workflows.Add(workflow);
    }

    public Workflow Pop()
    {
        var current = Current;
        if (current != null)
            _workflows.RemoveAt(CurrentPosition);
        return current;
    }

    public IEnumerator<Workflow> GetEnumerator() => _workflows.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
