namespace CylaLia.Client.Net.UI.AppDescription
{
    /// <summary>
    /// Values of DisplayColumn.ColumnType ("columnType" in the application description).
    /// </summary>
    public static class DisplayColumnType
    {
        public const int Standard = 0;
        public const int Button = 1;
    }
}
