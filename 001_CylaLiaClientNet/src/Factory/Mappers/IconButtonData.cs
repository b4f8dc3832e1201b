/*
 * Holds an icon file name and label text, as read from the icon mapping JSON.
 */
namespace CylaLia.Client.Net.Factory.Mappers;

public class IconButtonData
{
    public string IconFileName { get; set; }
    public string LabelText { get; set; }
}
