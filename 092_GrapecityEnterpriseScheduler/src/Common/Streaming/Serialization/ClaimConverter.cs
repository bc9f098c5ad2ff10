/*
 * Lets Json.NET read and write Claim objects. It maps each Claim to and from a plain ClaimLite
 * holder with only type, value and value type, so other Claim data is neither written nor
 * restored.
 */
using System;
using System.Security.Claims;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization
{
    /// <summary>
    /// Flat holder whose three settable properties carry the Claim fields that survive a round
    /// trip.
    /// </summary>
    public class ClaimLite
    {
        public string Type { get; set; }

        public string Value { get; set; }

        public string ValueType { get; set; }
    }

    public class ClaimConverter : JsonConverter
    {
        private readonly Type targetType = typeof(Claim);

        /// <summary>
        /// Matches Claim exactly, so a type derived from Claim is not handled by this converter.
        /// </summary>
        public override bool CanConvert(Type objectType) => targetType == objectType;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            ClaimLite shadow = serializer.Deserialize<ClaimLite>(reader);
            // The rebuilt Claim carries only these three values.
            return new Claim(shadow.Type, shadow.Value, shadow.ValueType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Claim target = (Claim)value;
            ClaimLite shadow = new ClaimLite
            {
                Type = target.Type,
                Value = target.Value,
                ValueType = target.ValueType
            };
            serializer.Serialize(writer, shadow);
        }
    }
}
