using System;
using System.Net.NetworkInformation;
using System.Text;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset
{
    static class JsonHelper
    {
        /// <summary>
        /// Preview serialization writes DBNull as null, doubles rounded to 9 places, dates rounded
        /// to whole seconds, and MAC addresses as hex text.
        /// </summary>
        public static JsonSerializerSettings DataPreviewJsonSerializerSettings = new JsonSerializerSettings
        {
            Converters = new JsonConverter[]
            {
                new NullValueJsonConverter(),
                new DoubleRoundingJsonConverter(9),
                new DateTimeRoundingJsonConverter(),
                new PhysicalAddressJsonConverter()
            }
        };

        class NullValueJsonConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType.Equals(typeof(DBNull));

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => null;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteNull();
        }

        class DoubleRoundingJsonConverter : JsonConverter
        {
            private readonly int _precision;

            public DoubleRoundingJsonConverter(int precision)
            {
                _precision = precision;
            }

            public override bool CanRead => false;

            public override bool CanConvert(Type objectType) => objectType == typeof(double);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                => throw new NotSupportedException();

            /// <summary>
            /// Midpoints round away from zero.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                => writer.WriteValue(Math.Round((double)value, _precision, MidpointRounding.AwayFromZero));
        }

        class DateTimeRoundingJsonConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(DateTime) || objectType == typeof(DateTimeOffset);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                => throw new NotSupportedException();

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                => writer.WriteValue(DateTimeRoundingHelper.RoundIfIsDatetimeValue(value));
        }

        class PhysicalAddressJsonConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(PhysicalAddress);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                => throw new NotSupportedException();

            /// <summary>
            /// Upper-case hex pairs joined by dashes, for example 00-1A-2B-3C-4D-5E.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var bytes = ((PhysicalAddress)value).GetAddressBytes();
                var ret = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    ret.Append(bytes[i].ToString("X2"));
                    if (i != bytes.Length - 1)
                    {
                        ret.Append("-");
                    }
                }
                writer.WriteValue(ret.ToString());
            }
        }
    }
}
