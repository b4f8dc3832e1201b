using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Collections.Generic;

namespace CylaLia.Client.Net.Factory
{
    public partial class MainPageController
    {
        /// <summary>
        /// Walks into plain layouts (the row grids) and collects every other view that has a
        /// CTName; a CT_* control is taken whole, without its inner parts.
        /// </summary>
        private void AddChildrenControls(IList<IView> children, List<View> controls)
        {
            foreach (var child in children)
            {
                if (child is Layout layout)
                {
                    AddChildrenControls(layout.Children, controls);
                }
                else if (child is View view && view.GetValue(CTControl.CTNameProperty) != null)
                {
                    controls.Add(view);
                }
            }
        }
    }
}
