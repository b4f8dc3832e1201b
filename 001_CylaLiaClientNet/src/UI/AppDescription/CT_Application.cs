/*
 * Root of the application description read from XML: data sources, initialization actions, forms,
 * and client-wide settings for screen scaling, barcode decoding, language, quantity and date
 * formatting, and time-out.
 */
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

[XmlRoot("Application")]
public class CT_Application
{
    private DataSource[] _datasources;
    private Initialization _initialization;
    private FormDescription[] _forms;

    public CT_Application()
    {
        BarcodeDecoder = "";
        TwoLetterISOLanguageName = "";
        DateFormat = "";
        TimeFormat = "";
        DateSeparator = "";
    }

    [XmlArray("DataSources")]
    [XmlArrayItem("Datasource")]
    public DataSource[] Datasources
    {
        get { return _datasources; }
        set { _datasources = value; }
    }

    public Initialization Initialization
    {
        get { return _initialization; }
        set { _initialization = value; }
    }

    [XmlArray("Forms")]
    [XmlArrayItem("Form")]
    public FormDescription[] Forms
    {
        get { return _forms; }
        set { _forms = value; }
    }

    /// <summary>
    /// DefaultValue only tells XmlSerializer which value to leave out when writing; it does not
    /// assign 1. Because the constructor does not set the factor either, a missing element leaves
    /// it at 0.
    /// </summary>
    [DefaultValue(1)]
    public double WidthFactor { get; set; }

    /// <summary>
    /// Same rule as WidthFactor: a missing element gives 0, not 1.
    /// </summary>
    [DefaultValue(1)]
    public double HeightFactor { get; set; }

    /// <summary>
    /// These settings carry no XML attribute markers, so each one is read from a child element
    /// named after the property.
    /// </summary>
    public string BarcodeDecoder { get; set; }

    public string[] BarcodeDecoderPrefixes { get; set; }

    public string TwoLetterISOLanguageName { get; set; }

    public int QuantityPrecision { get; set; }

    public string QuantityPrecisionFormat { get; set; }

    public string DateFormat { get; set; }

    public string TimeFormat { get; set; }

    public string DateSeparator { get; set; }

    public int ClientTimeOutSecond { get; set; }

    /// <summary>
    /// Not in the XML: computed after loading, from QuantityPrecision.
    /// </summary>
    [XmlIgnore]
    public System.Globalization.NumberFormatInfo QtyNumberFormatInfo { get; set; }
}
