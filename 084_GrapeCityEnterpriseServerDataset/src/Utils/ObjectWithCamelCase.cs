using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Wraps a value so that it is written as JSON with camel-case property names, whatever
    /// naming the output formatter uses otherwise.
    /// </summary>
    [JsonConverter(typeof(ObjectWithCamelCaseConverter))]
    public class ObjectWithCamelCase<T>
    {
        public ObjectWithCamelCase(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    internal class ObjectWithCamelCaseConverter : JsonConverter
    {
        private static readonly JsonSerializer _camelCaseSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        });

        public override bool CanRead => false;

        public override bool CanConvert(Type objectType) =>
            objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(ObjectWithCamelCase<>);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var inner = value.GetType().GetProperty(nameof(ObjectWithCamelCase<object>.Value)).GetValue(value);
            _camelCaseSerializer.Serialize(writer, inner);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
