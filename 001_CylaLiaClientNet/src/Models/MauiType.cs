/*
 * Holds string keys Title, Filter and BottomButtonsBar, each equal to its own name.
 */
namespace CylaLia.Client.Net.Models
{
    public static class MauiType
    {
        public const string Title = "Title";
        public const string Filter = "Filter";
        public const string BottomButtonsBar = "BottomButtonsBar";
    }
}
