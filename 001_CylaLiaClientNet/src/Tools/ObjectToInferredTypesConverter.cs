/*
 * Converts JSON to and from values typed as object: reading turns literals into bool, long, double
 * or string and keeps anything else as a JsonElement, while writing serializes by the value's
 * runtime type.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CylaLia.Client.Net.Tools
{
    public class ObjectToInferredTypesConverter : JsonConverter<object>
    {
        public override object Read(
        ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
    reader.TokenType switch
    {
        JsonTokenType.True => true,
        JsonTokenType.False => false,
        JsonTokenType.Number when reader.TryGetInt64(out long l) => l,
        JsonTokenType.Number => reader.GetDouble(),
        JsonTokenType.String => reader.GetString(),
        _ => JsonDocument.ParseValue(ref reader).RootElement.Clone()
    };

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            Type runtimeType = value?.GetType() ?? typeof(object);
            // A null value or a bare object writes {}.
            if (runtimeType == typeof(object))
            {
                writer.WriteStartObject();
                writer.WriteEndObject();
                return;
            }

            // A copy without this converter leaves nested object members to the default rules;
            // removing back to front keeps RemoveAt from shifting entries not yet visited.
            var optionsWithout = new JsonSerializerOptions(options);
            for (int i = optionsWithout.Converters.Count - 1; i >= 0; i--)
            {
                if (optionsWithout.Converters[i] is ObjectToInferredTypesConverter)
                    optionsWithout.Converters.RemoveAt(i);
            }

            JsonSerializer.Serialize(writer, value, runtimeType, optionsWithout);
        }
    }
}
