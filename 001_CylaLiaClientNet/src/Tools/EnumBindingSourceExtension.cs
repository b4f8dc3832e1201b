/*
 * XAML markup extension that yields every value of the enum assigned to Type. Because Type is the
 * content property, it can be given as element content. Throws when Type is missing or is not an
 * enum.
 */
using System;

namespace CylaLia.Client.Net.Tools
{
    [Microsoft.Maui.Controls.ContentProperty(nameof(Type))]
    public class EnumBindingSourceExtension : Microsoft.Maui.Controls.Xaml.IMarkupExtension
    {
        public Type Type { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Type is null || Type.IsEnum != true)
            {
                throw new Exception("You must provide a valid enum type");
            }
            else
            {
                return Enum.GetValues(Type);
            }
        }
    }
}
