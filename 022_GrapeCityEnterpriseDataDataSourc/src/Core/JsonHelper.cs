using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    /// <summary>
    /// 用于对 JSON 相关的处理.
    /// </summary>
    public static class JsonHelper
    {
        public static IEnumerable<object[]> EmptyResult = Enumerable.Empty<object[]>();

        /// <summary>
        /// 尝试获取 <see cref="JToken"/>.
        /// </summary>
        /// <param name="obj">接受 <see cref="String"/> 或 <see cref="JToken"/>.</param>
        /// <param name="jToken">尝试获取的 <see cref="JToken"/>.</param>
        public static bool TryGetJToken(object obj, out JToken jToken)
        {
            // A null or empty string returns false without parsing, while non-empty text that
            // fails to parse throws instead of returning false.
            if (obj is string jsonText)
            {
                if (String.IsNullOrEmpty(jsonText))
                {
                    jToken = null;
                    return false;
                }
                try
                {
                    jToken = JToken.Parse(jsonText);
                    return true;
                }
                catch (JsonException jsonException)
                {
                    throw new GcException(GcErrorCode.InvalidJsonText, jsonException);
                }
            }
            else
            {
                // Any object that is neither a string nor a JToken, including null, returns false.
                jToken = obj as JToken;
                return jToken is not null;
            }
        }

        /// <summary>
        /// 使用 JsonPath 从 Json 中获取 <see cref="JToken"/>.
        /// </summary>
        /// <param name="obj">Json 可以是 <see cref="String"/> 或 <see cref="JToken"/>.</param>
        /// <param name="jPath">JsonPath.</param>
        /// <param name="jTokens">用于获取匹配的 <see cref="JToken"/>.</param>
        public static bool TryGetJToken(object obj, JPathDescriptor jPath, out JToken[] jTokens)
        {
            // Unlike the single-token overload, a parse error is swallowed in lax mode as well,
            // since the parse happens inside the same try block as the path selection.
            JToken jToken = null;
            if (obj is string jsonText)
            {
                if (String.IsNullOrEmpty(jsonText))
                {
                    jTokens = null;
                    return false;
                }
                try
                {
                    jToken = JToken.Parse(jsonText);
                    jTokens = jToken.SelectTokens(jPath.JsonPath, jPath.IsStrictMode)?.ToArray();
                    // Returns true only when at least one token matched; an empty match returns
                    // false with an empty array instead of null.
                    return jTokens?.Any() == true;
                }
                catch
                {
                    // Strict mode raises any failure as an invalid path error, and lax mode turns
                    // it into no match.
                    if (jPath.IsStrictMode)
                    {
                        throw new GcException(GcErrorCode.InvalidJsonPath).AddInfo("JsonPath", jPath.JsonPath);
                    }
                    jTokens = null;
                    return false;
                }
            }
            else
            {
                jToken = obj as JToken;
                try
                {
                    jTokens = jToken.SelectTokens(jPath.JsonPath, jPath.IsStrictMode)?.ToArray();
                    return jTokens?.Any() == true;
                }
                catch
                {
                    if (jPath.IsStrictMode)
                    {
                        throw new GcException(GcErrorCode.InvalidJsonPath).AddInfo("JsonPath", jPath.JsonPath);
                    }
                    jTokens = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// 尝试获取表示单个值的 <see cref="JToken"/>.
        /// </summary>
        /// <param name="root">根 <see cref="JToken"/>.</param>
        /// <param name="jPath">Json 路径描述符.</param>
        /// <param name="selected">匹配到的 <see cref="JToken"/>.</param>
        public static bool TryGetSingleJToken(JToken root, JPathDescriptor jPath, out JToken selected)
        {
            try
            {
                // In strict mode SelectToken throws on a missing property or on more than one
                // match, and that error is reported as an invalid path.
                selected = root.SelectToken(jPath.JsonPath, jPath.IsStrictMode);
                return selected is not null;
            }
            catch
            {
                if (jPath.IsStrictMode)
                {
                    throw new GcException(GcErrorCode.InvalidJsonPath).AddInfo("JsonPath", jPath.JsonPath);
                }
                selected = null;
                return false;
            }
        }

        /// <summary>
        /// 处理 <see cref="JObject"/> 并获得输出的 TVF 结果. 结果格式为 (name,value,valueType).
        /// </summary>
        /// <param name="jObject">客户提供的 <see cref="JObject"/>, 不能为 <see langword="null"/>.</param>
        public static IEnumerable<object[]> ProcessJObject(JObject jObject)
        {
            // Each row is (name, value, type), where the type is the numeric JTokenType value, so
            // callers compare against that enum's numbering.
            return jObject.Properties().Select(jp => new object[] { jp.Name, JTokenToStringValue(jp.Value), (int)jp.Value.Type }).ToArray();
        }

        /// <summary>
        /// 处理 <see cref="JArray"/> 并获得输出的 TVF 结果. 结果格式为 (name,value,valueType).
        /// </summary>
        /// <param name="jArray">客户提供的 <see cref="JArray"/>.</param>
        public static IEnumerable<object[]> ProcessJArray(JArray jArray)
        {
            // Array rows use the zero-based index as the name, for example "0", "1", "2".
            return jArray.Select((j, i) => new object[] { i.ToString(), JTokenToStringValue(j), (int)j.Type }).ToArray();
        }

        /// <summary>
        /// 处理 <see cref="JToken"/> 数组并获得输出的 TVF 结果. 结果格式为 (name,value,valueType).
        /// </summary>
        /// <param name="jTokens">客户提供的 <see cref="JToken"/> 数组.</param>
        public static IEnumerable<object[]> ProcessJTokens(JToken[] jTokens)
        {
            return jTokens.Select((j, i) => new object[] { i.ToString(), JTokenToStringValue(j), (int)j.Type }).ToArray();
        }

        /// <summary>
        /// 将 <see cref="JToken"/> 换成输出的值, 将 Json 类型转换为 String 类型. <br/>
        /// 可转换的 Json 类型: JsonArray JsonObject String Bytes Guid Uri Integer Float Boolean Date TimeSpan.
        /// </summary>
        /// <returns>
        /// 转换后的值, 如果无法转换, 则返回 <see cref="DBNull.Value"/>.
        /// </returns>
        public static object JTokenToStringValue(JToken jToken)
        {
            switch (jToken.Type)
            {
                case JTokenType.Array:
                case JTokenType.Object:
                    // Containers are written as compact JSON text with no indentation, for example
                    // {"a":1}.
                    return jToken.ToString(Formatting.None);
                case JTokenType.String:
                case JTokenType.Bytes:
                case JTokenType.Guid:
                case JTokenType.Uri:
                    return jToken.Value<string>();
                case JTokenType.Integer:
                case JTokenType.Float:
                case JTokenType.Boolean:
                case JTokenType.Date:
                case JTokenType.TimeSpan:
                    // Scalars go through ToString, so a boolean comes out as "True" and a date
                    // follows the current culture's format.
                    return jToken.ToString();
                case JTokenType.None:
                default:
                    // Null, Undefined and the other unlisted types all become DBNull, so a JSON
                    // null and a missing value cannot be told apart here.
                    return DBNull.Value;
            }
        }

        /// <summary>
        /// 将 JsonArray 和 JsonObject <see cref="JToken"/> 换成 JsonText 值.
        /// </summary>
        /// <returns>
        /// 转换后的值, 如果无法转换, 则返回 <see cref="DBNull.Value"/>.
        /// </returns>
        public static object JTokenAsJsonText(JToken jToken)
        {
            var jTokenType = jToken.Type;
            // Only arrays and objects count as JSON text; every scalar, including a string, yields
            // DBNull.
            if (jTokenType == JTokenType.Array || jTokenType == JTokenType.Object)
            {
                return jToken.ToString(Formatting.None);
            }
            else
            {
                return DBNull.Value;
            }
        }

        /// <summary>
        /// 将 <see cref="JToken"/> 换成有效输出的值, 不转化 Json 类型. <br/>
        /// 可转换的 Json 类型: String Bytes Guid Uri Integer Float Boolean Date TimeSpan.
        /// </summary>
        /// <returns>
        /// 转换后的值, 如果无法转换, 则返回 <see cref="DBNull.Value"/>.
        /// </returns>
        public static object JTokenToValidValue(JToken jToken)
        {
            switch (jToken.Type)
            {
                case JTokenType.String:
                case JTokenType.Bytes:
                case JTokenType.Guid:
                case JTokenType.Uri:
                    return jToken.Value<string>();
                case JTokenType.Integer:
                    // Integers are read as long, so values beyond the Int32 range are kept.
                    return jToken.Value<long>();
                case JTokenType.Float:
                    // Floats are read at double precision.
                    return jToken.Value<double>();
                case JTokenType.Boolean:
                    return jToken.Value<bool>();
                case JTokenType.Date:
                    return jToken.Value<DateTime>();
                case JTokenType.TimeSpan:
                    return jToken.Value<TimeSpan>();
                default:
                    return DBNull.Value;
            }
        }
    }
}
