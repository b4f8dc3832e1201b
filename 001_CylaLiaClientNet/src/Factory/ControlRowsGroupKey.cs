/*
 * Pairs a group Guid with one ControlsRow, the row type that carries an item and its column.
 */
using CylaLia.Client.Net.UI.AppDescription;
using System;

namespace CylaLia.Client.Net.Factory
{
    public class ControlRowsGroupKey
    {
        public Guid GroupId { get; set; }
        public UI.AppDescription.ControlsRow Items { get; set; }
    }
}
