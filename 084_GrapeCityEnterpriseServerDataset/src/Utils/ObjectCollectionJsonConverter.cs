using Newtonsoft;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Object json converter.
    /// </summary>
    public class ObjectCollectionJsonConverter : JsonConverter
    {
        /// <summary>
        /// Gets a value indicating whether this converter can write JSON.
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        ///  Determines whether the instance of the specified type can be deserialized.
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            // Only an exact type match counts here, so subclasses or other dictionary types of
            // these listed types are not handled by this converter.
            return _supportedTypes.Contains(objectType);
        }

        /// <summary>
        /// Convert json to object.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objectType"></param>
        /// <param name="existingValue"></param>
        /// <param name="serializer"></param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Setting DateParseHandling to None keeps date-like strings as String tokens when the
            // reader moves on from here. The string branch below then keeps their original text
            // through DateTimeEx, and the Date branches handle only tokens that the reader has
            // already typed as dates.
            reader.DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;
            reader.DateParseHandling = DateParseHandling.None;
            // An array at the top level becomes a List<object>, and each item goes through the
            // same date and string rules as dictionary values.
            if (reader.TokenType == JsonToken.StartArray)
            {
                var objList = new List<object>();
                var jarray = JArray.Load(reader);
                foreach (var j in jarray)
                {
                    objList.Add(GetTokenValue(j));
                }

                // An empty JSON array gives an empty list, not null.
                return objList;
            }
            else if (reader.TokenType == JsonToken.StartObject)
            {
                // The keys use the default case-sensitive comparer. JObject has already folded
                // duplicate property names, so Add does not throw for those.
                var objDict = new Dictionary<string, object>();
                var jobj = JObject.Load(reader);
                foreach (var item in jobj)
                {
                    var key = item.Key;
                    // Nested arrays get the same item rules as the top level. Nested objects do
                    // not: they fall through to ToObject<object>, which leaves them as JObject.
                    if (item.Value.Type == JTokenType.Array)
                    {
                        var objList = new List<object>();
                        var jArray = item.Value.ToObject<JArray>();
                        foreach (var j in jArray)
                        {
                            objList.Add(GetTokenValue(j));
                        }
                        objDict.Add(key, objList);
                    }
                    else
                    {
                        if (item.Value.Type == JTokenType.Date)
                        {
                            //add a date time, for case "xxx": "2022-07-33T11:12:03+12:12"
                            var dto = item.Value.ToObject<DateTimeOffset>();
                            // The offset is dropped and the written clock time is kept, the same
                            // as in DateTimeEx.
                            objDict.Add(key, dto.DateTime);
                        }
                        else if (item.Value.Type == JTokenType.String)
                        {
                            //add a date time ex, for case "aaa": "2022-07-33 11:12:03"
                            var strValue = item.Value.ToObject<String>();
                            DateTimeOffset dto;
                            // Any string that DateTimeOffset accepts under the current culture
                            // becomes a DateTimeEx, so consumers must be ready for DateTimeEx
                            // wherever they expect a string. This includes short values that only
                            // look like dates.
                            if (DateTimeOffset.TryParse(strValue, out dto))
                            {
                                objDict.Add(key, new DateTimeEx(strValue));
                            }
                            else
                            {
                                //add a string
                                objDict.Add(key, strValue);
                            }
                        }
                        else
                        {
                            // Numbers, booleans and null are converted by Json.NET's default
                            // object mapping. For example, an integer becomes a long and null
                            // becomes null.
                            objDict.Add(key, item.Value.ToObject<object>());
                        }
                    }
                }

                return objDict;
            }

            // A scalar at the top level returns the raw value from the reader, with no date
            // handling.
            return reader.Value;
        }

        /// <summary>
        /// Writing is not supported by this converter.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        /// <exception cref="NotSupportedException"></exception>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanWrite is false, so the serializer never calls this method. It throws only if it
            // is called directly.
            throw new NotSupportedException();
        }

        /// <summary>
        /// This applies the same value rules as the dictionary branch in ReadJson, so list items
        /// and dictionary values come out as the same kinds of objects.
        /// </summary>
        private static object GetTokenValue(JToken token)
        {
            if (token.Type == JTokenType.Date)
            {
                //add a date time, for case "xxx": "2022-07-33T11:12:03+12:12"
                var dto = token.ToObject<DateTimeOffset>();
                return dto.DateTime;
            }
            else if (token.Type == JTokenType.String)
            {
                //add a date time ex, for case "aaa": "2022-07-33 11:12:03"
                var strValue = token.ToObject<String>();
                DateTimeOffset dto;
                if (DateTimeOffset.TryParse(strValue, out dto))
                {
                    return new DateTimeEx(strValue);
                }
                else
                {
                    //add a string
                    return strValue;
                }
            }
            else
            {
                return token.ToObject<object>();
            }
        }
        /// <summary>
        /// Dictionary&lt;string, List&lt;object&gt;&gt; is listed as supported, but ReadJson
        /// returns a Dictionary&lt;string, object&gt;. Assigning the result to that type would fail
        /// at runtime.
        /// </summary>
        private readonly HashSet<Type> _supportedTypes = new HashSet<Type>
        {
            typeof(List<object>),
            typeof(Dictionary<string, List<object>>),
            typeof(Dictionary<string, object>)
        };
    }
}
