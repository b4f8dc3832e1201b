/*
 * Maps a ConnectionTestDataRow's CurrentTemplate to the server, ping or download template, falling
 * back to the server template for any other enum value; an item of another type leaves item_ null
 * and the switch throws.
 */
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public class ConnectionTestTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ServerTemplate { get; set; }
        public DataTemplate PingTemplate { get; set; }
        public DataTemplate DownloadTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var item_ = item as ConnectionTestDataRow;
            switch(item_.CurrentTemplate)
            {
                case ConnectionTestTemplateEnum.Server:
                    return ServerTemplate;
                case ConnectionTestTemplateEnum.Ping:
                    return PingTemplate;
                case ConnectionTestTemplateEnum.Download:
                    return DownloadTemplate;
                default:
                    return ServerTemplate;
            }
        }
    }
}
