/*
 * Maps menu items to icon file names and labels using a JSON dictionary embedded in the assembly.
 * The first read of Manager creates the shared instance and loads that dictionary into a static
 * field, which every lookup reads. Item buttons are looked up by their corrected default image
 * name and get a translated label. Main menu buttons are looked up by item Uid and keep the item's
 * title.
 */
using System.Reflection;
using System.Text;
using System.Text.Json;

using CylaLia.Client.Net.UI.AppDescription;

namespace CylaLia.Client.Net.Factory.Mappers;

public class IconsMapper
{
    private static Dictionary<string, IconButtonData> _IconsMapperData;
    private static IconsMapper _Manager;

    private const string _IconsMapperDataFile = "CylaLia.Client.Net.Resources.Mapper.IconsMapperData.json";

    public static IconsMapper Manager
    {
        get
        {
            if (_Manager is null)
            {
                _Manager = new IconsMapper();

                // The static dictionary is filled only here, so the instance methods depend on
                // Manager having been read first.
                LoadMapperData();
            }

            return _Manager;
        }
    }

    private static void LoadMapperData()
    {
        var assembly = typeof(IconsMapper).GetTypeInfo().Assembly;
        using var stream = assembly.GetManifestResourceStream(_IconsMapperDataFile);
        using var reader = new StreamReader(stream, Encoding.UTF8);

        var resultJson = reader.ReadToEnd();

        // The deserialized dictionary compares keys case-sensitively, so a lookup only hits when
        // the name equals a JSON key exactly.
        _IconsMapperData = JsonSerializer.Deserialize<Dictionary<string, IconButtonData>>(resultJson);
    }

    public IconButtonData GetIconButtonData(Item item)
    {
        // Example: an image "Return.PNG" becomes "return.png", then "rturn.png", and that is the
        // key tried in the mapping.
        var filename = CorrectIconFileName(item.Specyfic.DefaultImage);
        return MapOldIconFile(filename);
    }

    public IconButtonData GetMainMenuIconData(Item item)
    {
        string buttonId = item.Uid;

        IconButtonData iconButtonData = new IconButtonData();
        iconButtonData.LabelText = item.Specyfic.Title;
        iconButtonData.IconFileName = MapMenuIconFileName(buttonId); ;

        return iconButtonData;
    }

    private string MapMenuIconFileName(string buttonId)
    {
        string iconFileName = string.Empty;

        // An unknown id or a null entry yields an empty file name instead of failing.
        if (_IconsMapperData.ContainsKey(buttonId) && _IconsMapperData[buttonId] != null)
        {
            iconFileName = _IconsMapperData[buttonId].IconFileName;
        }

        return iconFileName;
    }

    private IconButtonData MapOldIconFile(string oldFilename)
    {
        IconButtonData iconButtonData = new IconButtonData()
        {
            IconFileName = oldFilename,
            LabelText = oldFilename
        };

        // Without an entry, both the icon and the label are the corrected file name, with the
        // label left untranslated.
        if (_IconsMapperData.ContainsKey(oldFilename) && _IconsMapperData[oldFilename] != null)
        {
            // A copy of the stored entry is returned, so the stored label stays untranslated.
            var mappedData = _IconsMapperData[oldFilename];
            iconButtonData = new IconButtonData()
            {
                IconFileName = mappedData.IconFileName,
                LabelText = CylaLia.Client.Net.Translations.Translator.CurrentTranslator.Translate(mappedData.LabelText)
            };
        }

        return iconButtonData;
    }

    public string CorrectIconFileName(string fileName)
    {
        fileName = fileName.ToLower();
        if(fileName.Equals("return.png", StringComparison.InvariantCultureIgnoreCase))
        {
            fileName = "rturn.png";
        }

        return fileName;
    }
}
