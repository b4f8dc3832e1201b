using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CylaLia.Client.Net.JsonTools
{
    /// <summary>
    /// Converts values held by an interface type (decoder rules). Writing uses the runtime type, so
    /// every property of the concrete rule is sent; reading picks the concrete rule class from the
    /// RuleType property (the enum's number, as the serializer writes it).
    /// </summary>
    public class InterfaceConverter<T> : JsonConverter<T> where T : class
    {
        private static readonly Dictionary<BarcodeRuleTypeEnum, Type> RuleClasses = new()
        {
            [BarcodeRuleTypeEnum.Replace] = typeof(BarcodeReplaceRule),
            [BarcodeRuleTypeEnum.Regexp] = typeof(BarcodeRegexRule),
            [BarcodeRuleTypeEnum.SQL] = typeof(BarcodeSQLRule),
        };

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using var document = JsonDocument.ParseValue(ref reader);
            var root = document.RootElement;
            if (root.ValueKind == JsonValueKind.Null)
                return null;

            // Property names are matched ignoring case, as servers differ in casing.
            var ruleType = root.EnumerateObject()
                .FirstOrDefault(p => p.Name.Equals(nameof(IBarcodeProcessingRule.RuleType), StringComparison.OrdinalIgnoreCase));
            if (ruleType.Value.ValueKind == JsonValueKind.Undefined)
                throw new JsonException($"{typeof(T).Name}: {nameof(IBarcodeProcessingRule.RuleType)} is missing");

            var type = RuleClasses[(BarcodeRuleTypeEnum)ruleType.Value.GetInt32()];
            return (T)root.Deserialize(type, options);
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
}
