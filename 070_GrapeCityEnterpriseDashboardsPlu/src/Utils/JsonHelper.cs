/*
 * Helpers for reading and reshaping JSON trees: loading a JSON object from an embedded resource,
 * and reading, setting, removing and moving values at dot-separated paths. Each string-path method
 * splits on '.' and hands the segments to an array overload that walks them from the root.
 * MoveValue chains three of these: it reads with GetPropertyValue, writes with AssocPath, then
 * removes with Dissoc, so the source is dropped only after the target has been set.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Utils
{
    public static class JsonHelper
    {
        #region Manage json file

        /// <summary>
        /// Reads the embedded resource with this manifest name and parses it as text; the root must
        /// be a JSON object or JObject.Parse throws.
        /// </summary>
        public static JObject LoadJson(string name)
        {
            Stream stream = typeof(JsonHelper).Assembly.GetManifestResourceStream(name);
            using (StreamReader sr = new StreamReader(stream))
            {
                return JObject.Parse(sr.ReadToEnd());
            }
        }
        #endregion

        #region json extension
        /// <summary>
        /// Builds a new settings instance on every access, so a caller can change it without
        /// affecting others; property names are written in camelCase.
        /// </summary>
        public static JsonSerializerSettings CamelCaseJsonSerializerSettings => new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        /// <summary>
        /// Indexes obj dynamically, one segment at a time, so "a.b" on {a:{b:1}} gives
        /// obj["a"]["b"]. An empty path returns obj itself. Reaching null stops the walk and
        /// returns null. Any exception from indexing is swallowed and also yields null.
        /// </summary>
        public static dynamic GetPropertyValue(object obj, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return obj;
            }
            if (obj != null)
            {
                var props = path.Split('.');
                try
                {
                    dynamic result = obj;
                    for (int i = 0; i < props.Length; i++)
                    {
                        result = result[props[i]];
                        if (result == null)
                        {
                            break;
                        }
                    }
                    return result;
                }
                catch (Exception) { }
            }
            return null;
        }
        /// <summary>
        /// An empty path returns the token itself, not the default.
        /// </summary>
        public static JToken PathValueOr(this JToken jObj, JToken defaultValue, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return jObj;
            }
            return jObj.PathValueOr(defaultValue, path.Split('.'));
        }
        /// <summary>
        /// Returns jObj unchanged when props is null or jObj is null or JSON null, and an empty
        /// segment ends the walk early. The default comes back when an intermediate token is empty
        /// or has no children, or when a key is missing: on {a:{b:2}}, "a.b" gives 2 and "a.c"
        /// gives the default.
        /// </summary>
        public static JToken PathValueOr(this JToken jObj, JToken defaultValue, params string[] props)
        {
            if (props == null || jObj.IsNull())
            {
                return jObj;
            }
            JToken result = jObj;
            for (int i = 0; i < props.Length; ++i)
            {
                string prop = props[i];
                if (string.IsNullOrEmpty(prop))
                {
                    break;
                }
                if (result.IsNullOrEmpty() || !result.HasValues)
                {
                    return defaultValue;
                }
                result = result[prop];
                if (result == null)
                {
                    return defaultValue;
                }
            }
            return result;
        }

        public static bool IsNull(this JToken token)
        {
            return token == null || token.Type == JTokenType.Null;
        }
        /// <summary>
        /// Null, JSON null, empty arrays, empty objects and empty strings count as empty; 0, false
        /// and whitespace strings do not.
        /// </summary>
        public static bool IsNullOrEmpty(this JToken token)
        {
            return token == null ||
                   (token.Type == JTokenType.Array && !token.HasValues) ||
                   (token.Type == JTokenType.Object && !token.HasValues) ||
                   (token.Type == JTokenType.String && token.ToString() == string.Empty) ||
                   (token.Type == JTokenType.Null);
        }
        
        public static bool IsArray(this JToken token)
        {
            return token != null && token.Type == JTokenType.Array;
        }

        public static void AssocPath(this JObject jObj, string path, JToken value)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            jObj.AssocPath(path.Split('.'), value);
        }
        /// <summary>
        /// Missing or JSON-null intermediates are created as objects, so {} with "a.b.c" becomes
        /// {a:{b:{c:value}}}. Empty intermediate segments are skipped. If an intermediate holds a
        /// non-object, the cast fails, a debugger (if attached) breaks, and nothing is written.
        /// Otherwise the last segment is assigned, replacing any existing value.
        /// </summary>
        public static void AssocPath(this JObject jObj, string[] props, JToken value)
        {
            if (props == null || jObj.IsNull())
            {
                return;
            }
            JObject result = jObj;
            for (int i = 0; i < props.Length - 1; ++i)
            {
                string prop = props[i];
                if (!string.IsNullOrEmpty(prop))
                {
                    if (result[prop].IsNull())
                    {
                        result[prop] = new JObject();
                    }
                    try
                    {
                        result = (JObject)result[prop];
                    }
                    catch (Exception) 
                    {
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        return; 
                    }
                }
            }
            result[props[props.Length - 1]] = value;
        }
        public static void Dissoc(this JObject jObj, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            jObj.Dissoc(path.Split('.'));
        }
        /// <summary>
        /// Walks to the parent of the last segment and removes that key there; an empty
        /// intermediate segment stops the walk, so the key is removed from the object reached so
        /// far.
        /// </summary>
        public static void Dissoc(this JObject jObj, string[] props)
        {
            if (props == null || jObj.IsNull())
            {
                return;
            }
            JObject result = jObj;
            for (int i = 0; i < props.Length - 1; ++i)
            {
                string prop = props[i];
                if (string.IsNullOrEmpty(prop))
                {
                    break;
                }
                result = (JObject)result[prop];
            }
            result.Remove(props[props.Length - 1]);
        }
        /// <summary>
        /// Nothing happens when the source path yields null, including when it is missing.
        /// </summary>
        public static void MoveValue(this JObject jObj, string originalPath, string targetPath)
        {
            dynamic originalValue = GetPropertyValue(jObj, originalPath);
            if (originalValue != null)
            {
                AssocPath(jObj, targetPath, originalValue);
                Dissoc(jObj, originalPath);
            }
        }
        #endregion
    }
}
