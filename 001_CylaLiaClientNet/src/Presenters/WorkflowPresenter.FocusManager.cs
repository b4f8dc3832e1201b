/*
 * Extracts the field name from a BindField binding expression string; the partial
 * WorkflowPresenter declaration here adds no members.
 */
using System;

namespace CylaLia.Client.Net.Presenters
{
    public partial class WorkflowPresenter
    {
    }

    internal class FocusManager
    {
        private string bind_;
        public FocusManager(string bind)
        {
            bind_ = bind;
        }

        public string GetByBindField()
        {
            if (string.IsNullOrEmpty(bind_))
                return string.Empty;
            // E.g. "{Binding BindField=Qty}" splits into "Binding BindField" and "Qty", returning
            // "Qty"; any other shape gives empty.
            string[] parts = bind_.TrimStart('{').TrimEnd('}').Split('=');
            if (parts.Length == 2 && string.Equals(parts[0].Trim(), "Binding BindField", StringComparison.InvariantCultureIgnoreCase))
            {
                return parts[1].Trim();
            }
            return string.Empty;
        }

    }
}
