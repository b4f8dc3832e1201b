/*
 * Groups what the application runs or loads at start: initialization actions, scanner actions and
 * images.
 */
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

public class Initialization
{
    private ActionDescription[] _initializationActions;
    private ActionDescription[] _scannerActions;

    [XmlArray("initializationActions")]
    [XmlArrayItem("action")]
    public ActionDescription[] InitializationActions
    {
        get { return _initializationActions; }
        set { _initializationActions = value; }
    }

    /// <summary>
    /// XML names are case-sensitive: scanner actions sit under ScannerActions while the others use
    /// initializationActions, and each entry is an action element.
    /// </summary>
    [XmlArray("ScannerActions")]
    [XmlArrayItem("action")]
    public ActionDescription[] ScannerActions
    {
        get { return _scannerActions; }
        set { _scannerActions = value; }
    }

    [XmlArray("Images")]
    [XmlArrayItem("Image")]
    public ImageDescription[] Images { get; set; }
}
