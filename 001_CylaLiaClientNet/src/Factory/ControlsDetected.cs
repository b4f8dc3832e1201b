/*
 * Holds one independent flag per control kind plus a button-instead-of-text-box flag; nothing here
 * stops several flags from being true together.
 */
namespace CylaLia.Client.Net.Factory
{
    public class ControlsDetected
    {
        public bool IsTextbox { get; set; }
        public bool IsLabel { get; set; }
        public bool IsNumericUpDown { get; set; }
        public bool IsDatePicker { get; set; }
        public bool IsComboBox { get; set; }
        public bool IsButton { get; set; }
        public bool IsImageButton { get; set; }
        public bool IsEditor { get; set; }
        public bool IsButtonInsteadOfTextBox { get; set; }
    }
}
