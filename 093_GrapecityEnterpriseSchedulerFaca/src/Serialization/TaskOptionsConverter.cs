/*
 * Writes TaskOptions as a flat JSON object of its pairs and rebuilds it from one, using a default
 * serializer instead of the caller's.
 */
using System;
using System.Collections.Generic;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Scheduler.Facade.Serialization
{
    internal class TaskOptionsConverter : JsonConverter
    {
        readonly JsonSerializer _defaultSerializer;

        public TaskOptionsConverter()
        {
            _defaultSerializer = JsonSerializer.CreateDefault();
        }


        readonly Type targetType = typeof(Models.TaskOptions);

        public override bool CanConvert(Type objectType)
        {
            return targetType == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Nested JSON objects and arrays stay JTokens here; TaskOptions.GetValue converts them
            // on first read.
            var values = _defaultSerializer.Deserialize<Dictionary<string, object>>(reader);
            return new Models.TaskOptions(values);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var options = value as Models.TaskOptions;
            // The implicit conversion yields the inner dictionary, so the pairs are written
            // without a wrapper object.
            if(options != null)
                value = (Dictionary<string, object>)options;

            _defaultSerializer.Serialize(writer, value);
        }
    }
}
