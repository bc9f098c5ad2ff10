using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Grapecity.Enterprise.ReportingPayloads.Common.Payloads
{
    /// <summary>
    /// System.Text.Json counterpart of <see cref="ReportParametersDateConverter"/>: each parameter maps to an array
    /// of values, and values written as ISO dates come back as the DateTime of their written clock time.
    /// </summary>
    public class ReportParametersDateJsonConverter : JsonConverter<Dictionary<string, object[]>>
    {
        public override Dictionary<string, object[]> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException();
            }

            var dict = new Dictionary<string, object[]>();
            while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
            {
                var key = reader.GetString();
                reader.Read();
                var values = new List<object>();
                if (reader.TokenType == JsonTokenType.StartArray)
                {
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                    {
                        values.Add(ReadValue(ref reader));
                    }
                }
                else
                {
                    // A non-array value yields an empty list, as in the Newtonsoft converter.
                    reader.Skip();
                }
                dict.Add(key, values.ToArray());
            }
            return dict;
        }

        private static object ReadValue(ref Utf8JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.String:
                    return reader.TryGetDateTimeOffset(out var date) ? date.DateTime : reader.GetString();
                case JsonTokenType.Number:
                    return reader.TryGetInt64(out var l) ? (object)l : reader.GetDouble();
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                case JsonTokenType.Null:
                    return null;
                default:
                    using (var doc = JsonDocument.ParseValue(ref reader))
                    {
                        return doc.RootElement.Clone();
                    }
            }
        }

        public override void Write(Utf8JsonWriter writer, Dictionary<string, object[]> value, JsonSerializerOptions options)
        {
            // Values read by Newtonsoft (a JObject such as the select-all marker) are written as their own JSON.
            JsonSerializer.Serialize(writer, value?.ToDictionary(p => p.Key, p => p.Value?.Select(v => v is Newtonsoft.Json.Linq.JToken token
                ? JsonDocument.Parse(token.ToString(Newtonsoft.Json.Formatting.None)).RootElement : v).ToArray()), options);
        }
    }
}
