namespace CylaLia.Client.Net.Models.Enums
{
    /// <summary>
    /// Item.Type codes of the application description; ControlFactory builds a button for 7.
    /// </summary>
    public enum FormItemTypes
    {
        kButton = 7
    }
}
