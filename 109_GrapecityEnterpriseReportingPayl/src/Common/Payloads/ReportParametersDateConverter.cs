/*
 * Turns a JSON object whose property values are token lists into a Dictionary<string, object[]>,
 * with date tokens becoming plain DateTime values and other tokens converted by their default
 * mapping. It only reads; writing is turned off, so the serializer writes such dictionaries its
 * own way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.ReportingPayloads.Common.Payloads
{
    public class ReportParametersDateConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Dictionary<string, object[]>);
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            reader.DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;
            // These reader settings must be set before JObject.Load, so that date strings are
            // parsed as offset-aware dates while the tokens are built.
            reader.DateParseHandling = DateParseHandling.DateTimeOffset;

            var dict = new Dictionary<string, object[]>();
            var obj = JObject.Load(reader);
            foreach (var pair in obj)
            {
                var key = pair.Key;
                // The .DateTime property drops the offset and keeps the clock time as written. For
                // example, 2020-01-01T10:00:00+02:00 yields 10:00 with unspecified kind, not 08:00
                // UTC.
                var array = pair.Value.Children().Select(parameter => parameter.Type == JTokenType.Date ? parameter.ToObject<DateTimeOffset>().DateTime : parameter.ToObject<object>());
                dict.Add(key, array.ToArray());
            }
            return dict;
        }

        /// <summary>
        /// Returning false means the serializer never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
