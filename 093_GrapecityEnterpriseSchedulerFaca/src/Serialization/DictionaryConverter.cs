/*
 * Json.NET converter for any type assignable to IDictionary<string, object>. It reads JSON into a
 * plain Dictionary<string, object> and writes the value back out, using its own default serializer
 * rather than the serializer passed in.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Scheduler.Facade.Serialization
{
    internal class DictionaryConverter : JsonConverter
    {
        private readonly JsonSerializer _defaultSerializer;
        private readonly Type targetType = typeof(IDictionary<string, object>);
        public DictionaryConverter()
        {
            _defaultSerializer = JsonSerializer.CreateDefault();
        }
        /// <summary>
        /// Matching uses assignability: Dictionary&lt;string, object&gt; qualifies, but
        /// Dictionary&lt;string, string&gt; does not.
        /// </summary>
        public override bool CanConvert(Type objectType) => targetType.IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return _defaultSerializer.Deserialize<Dictionary<string, object>>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            _defaultSerializer.Serialize(writer, value);
        }
    }
}
