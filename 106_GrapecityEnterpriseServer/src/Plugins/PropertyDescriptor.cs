/*
 * Describes one configurable property and converts its values to and from strings according to
 * Type. Types string, email, password and enum are stored as the raw string; every other type goes
 * through JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Plugins
{
    public class PropertyDescriptor
    {
        public PropertyDescriptor(string label, string type, string valuePath)
        {
            Label = label;
            Type = type;
            ValuePath = valuePath;
        }

        public string Label { get; set; }

        public string Type { get; set; }

        public string ValuePath { get; set; }

        public object DefaultValue { get; set; }

        public double? MinValue { get; set; }

        public double? MaxValue { get; set; }

        public IReadOnlyDictionary<string, string> AvailableValues { get; set; }

        public string ListItemType { get; set; }

        public bool IsRequired { get; set; }

        [JsonIgnore]
        [Obsolete("CustomValidation will be removed in SP1")]
        public Func<string, bool> CustomValidation { get; set; }

        /// <summary>
        /// The match is case-sensitive, and a null Type throws here.
        /// </summary>
        private static bool SerializedAsString(string typeName)
        {
            return typeName.Equals("string") || typeName.Equals("email") || typeName.Equals("password") || typeName.Equals("enum");
        }

        public string SerializePropertyValue(object o)
        {
            if (SerializedAsString(Type))
            {
                // The cast throws InvalidCastException when a string-typed property receives a
                // non-string value.
                return (string)o;
            }
            else
            {
                return JsonConvert.SerializeObject(o);
            }
        }
        public object DeserializePropertyValue(string serializedValue)
        {
            if (SerializedAsString(Type))
            {
                return serializedValue;
            }
            else
            {
                // Example: Type "int" turns 5 into "5" on serialize, and JToken.Parse reads it
                // back as a token converted to a plain object.
                return JToken.Parse(serializedValue).ToObject<object>();
            }
        }
    }
}
