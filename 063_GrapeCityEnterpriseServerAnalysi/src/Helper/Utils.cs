/*
 * Reads and edits meta strings that hold "key=value" pairs separated by ';', and replaces reserved
 * characters in names. Each edit splits the string into segments, rebuilds the pairs in a
 * dictionary, and joins them back with ';'. Because of this, both edit methods also drop empty
 * segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Helper
{
    internal static class Utils
    {
        /// <summary>
        /// Key names used inside model meta strings.
        /// </summary>
        public const string ModelMeta_ModelType = "ANALYSIS_MODEL_TYPE";
        public const string ModelMeta_ModelType_cacheMode = "CacheMode";

        public const string ModelMeta_LastRefreshTime = "ANALYSIS_MODEL_LAST_REFRESH";
        public const string ModelMeta_Rebuild = "ANALYSIS_MODEL_REBUILD";
        public const string ModelMeta_RebuildTime = "ANALYSIS_MODEL_REBUILD_TIME";

        //删除 meta 数据中的指定键
        public static string RemoveDocumentMetaKeys(string meta, params string[] keys)
        {
            // A null or empty meta, or an empty key list, is returned unchanged.
            if (!string.IsNullOrEmpty(meta) && keys != null && keys.Length > 0)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                var segs = meta.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Each segment whose key is in this set is dropped. For example, "A=1;B=2;C=3"
                // with key "B" gives "A=1;C=3".
                var kvpairs = new HashSet<string>(keys);
                foreach (var seg in segs)
                {
                    string[] kv = seg.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (!kv.Any(p => string.IsNullOrEmpty(p)))
                    {
                        if (!kvpairs.Contains(kv[0]))
                        {
                            dict.Add(kv[0], kv[1]);
                        }
                    }
                }
                var results = dict.Select(pair => pair.Key + "=" + pair.Value);
                return string.Join(";", results);
            }
            return meta;
        }

        public static string AddOrUpdateDocumentMeta(string meta, string key, string value)
        {
            // Whole-segment match, so the meta is returned unchanged only when it already holds
            // exactly "key=value"; "k=ab" or "xk=a" does not match key "k" and value "a".
            if (!string.IsNullOrEmpty(meta) && (";" + meta + ";").Contains(";" + key + "=" + value + ";"))
            {
                return meta;
            }
            Dictionary<string, string> dict = new Dictionary<string, string>();
            var segs = (meta ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var seg in segs)
            {
                string[] kv = seg.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (!kv.Any(p => string.IsNullOrEmpty(p)))
                {
                    dict.Add(kv[0], kv[1]);
                }
            }

            // An empty key or value adds nothing, but the meta is still rebuilt from the parsed
            // pairs. For example, "A=1" with "B","2" gives "A=1;B=2", and "A=1" with "A","3" gives
            // "A=3".
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                if (dict.ContainsKey(key))
                {
                    dict[key] = value;
                }
                else
                {
                    dict.Add(key, value);
                }
            }

            var results = dict.Select(pair => pair.Key + "=" + pair.Value).ToList();
            return string.Join(";", results);
        }

        public static string GetMetaValue(string meta, string key)
        {
            // The "key=" prefix stops a key from matching a longer one. In "A=1;AB=2", key "A"
            // gives "1" and key "AB" gives "2". If no segment matches, the result is null.
            return (meta ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .FirstOrDefault(seg => seg.StartsWith(key + "="))?.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries)?[1];
        }

        private static readonly char _repalcedChar = '_';
        /// <summary>
        /// Each of these characters is replaced with '_' by TrimReservedKeywordsForWaxEngine.
        /// </summary>
        private static readonly char[] _reservedKeywords = new char[] { '.', '[', ']', '\'' };

        /// <summary>
        /// The input is copied character by character, so "a.b[0]" becomes "a_b_0_". A null or
        /// empty string is returned as it is.
        /// </summary>
        public static string TrimReservedKeywordsForWaxEngine(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            var builder = new System.Text.StringBuilder();
            for (int pos = 0; pos < str.Length; pos++)
            {
                char c = str[pos];
                if (_reservedKeywords.Contains(c))
                {
                    c = _repalcedChar;
                }
                builder.Append(c);
            }
            return builder.ToString();
        }
    }
}
