/*
 * A XAML markup extension that turns a resource key into a one-way binding on the shared
 * LocalizationResourceManager. Text bound this way is read again when that manager raises
 * PropertyChanged.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using OgrenciYurduTakipMobil.Helpers;

namespace OgrenciYurduTakipMobil.Extensions;

/// <summary>
/// The key can be written without naming the Key property.
/// </summary>
[ContentProperty(nameof(Key))]
public class TranslateExtension : IMarkupExtension<BindingBase>
{
    public string Key { get; set; } = string.Empty;

    /// <summary>Var olursa tercüme metni önce bu converter'dan geçirilir (ör. Türkçeye göre büyük harf).</summary>
    public IValueConverter? Converter { get; set; }

    public BindingBase ProvideValue(IServiceProvider serviceProvider)
    {
        // The path is the indexer, so Key "Save" becomes "[Save]"; a key with no resource shows
        // the key itself.
        return new Binding(
            path: $"[{Key}]",
            mode: BindingMode.OneWay,
            source: LocalizationResourceManager.Instance,
            converter: Converter);
    }

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
