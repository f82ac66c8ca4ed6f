/*
 * Reads a JSON value into a string whatever its shape: a string as is, an array as its first
 * string element, a number or boolean as its raw JSON text, and an object or null as null. Writing
 * produces a plain JSON string or null.
 */
using System;
using System.Linq;
using System.Text.Json;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Helpers;
using NLog.LayoutRenderers;
using System.Text.Json.Serialization;


namespace Fenvanex.Framework.Net.Core.Model
{
    public class SingleOrArrayStringConverter : JsonConverter<string>
    {
        public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                return reader.GetString();
            }
            else if (reader.TokenType == JsonTokenType.StartArray)
            {
                string? first = null;
                // Stops on the array's EndArray, leaving the reader where a converter must end;
                // items other than the first string are passed over, so [1, "a", "b"] gives "a".
                while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                {
                    if (first == null && reader.TokenType == JsonTokenType.String)
                    {
                        first = reader.GetString();
                    }
                    else if (reader.TokenType == JsonTokenType.StartArray || reader.TokenType == JsonTokenType.StartObject)
                    {
                        // Skip jumps over a nested array or object as a whole so its inner strings
                        // are not taken as the first element.
                        reader.Skip();
                    }
                }
                return first;
            }
            else if (reader.TokenType == JsonTokenType.Number || reader.TokenType == JsonTokenType.True || reader.TokenType == JsonTokenType.False)
            {
                using (var doc = JsonDocument.ParseValue(ref reader))
                {
                    var element = doc.RootElement;
                    // Raw text keeps the JSON spelling, so 42 gives "42", 1.50 gives "1.50" and
                    // true gives "true".
                    return element.GetRawText();
                }
            }
            else if (reader.TokenType == JsonTokenType.StartObject)
            {
                // Advances past the whole object so the reader ends on its EndObject; the result
                // is null.
                reader.Skip();
            }
            return null;
        }

        public override void Write(Utf8JsonWriter writer, string? value, JsonSerializerOptions options)
        {
            if (value == null)
                writer.WriteNullValue();
            else
                writer.WriteStringValue(value);
        }
    }
}
