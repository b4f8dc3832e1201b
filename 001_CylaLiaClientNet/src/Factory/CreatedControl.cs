/*
 * Pairs a MAUI view with a flag, false on construction, that records whether the view was added to
 * a layout.
 */
namespace CylaLia.Client.Net.Factory
{
    public class CreatedControl
    {
        public bool IsAddedToLayout { get; set; }
        public Microsoft.Maui.Controls.View Control { get; set; }

        public CreatedControl()
        {
            IsAddedToLayout = false;
        }
    }
}
