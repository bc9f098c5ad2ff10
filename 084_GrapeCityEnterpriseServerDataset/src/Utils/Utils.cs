using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Document names, document meta text ("key=value" pairs joined by ';'), claim values and the
    /// clock in milliseconds.
    /// </summary>
    internal static class Utils
    {
        private static readonly Regex _isValidDocumentNameRegex = new Regex(@"^(?!\.)((?!(\\|<|>|:|\?|\/|\||\*|"")).)+$", RegexOptions.Compiled);

        /// <summary>
        /// No leading '.', none of \ &lt; &gt; : ? / | * ", and not only white space.
        /// </summary>
        public static bool IsValidDocumentName(this string name)
        {
            return !string.IsNullOrWhiteSpace(name) && _isValidDocumentNameRegex.IsMatch(name);
        }

        /// <summary>
        /// Milliseconds since the Unix epoch, the unit of streaming dataset times.
        /// </summary>
        public static long GetCurrentMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Date-time claims may carry their value in JSON quotes, which are dropped.
        /// </summary>
        public static string GetClaimValue(this Claim claim)
        {
            if (claim?.Value == null)
            {
                return string.Empty;
            }
            if (string.Equals("System.DateTime", claim.ValueType, StringComparison.OrdinalIgnoreCase) ||
                string.Equals("http://www.w3.org/2001/XMLSchema#dateTime", claim.ValueType, StringComparison.OrdinalIgnoreCase))
            {
                return claim.Value.Trim('"');
            }
            return claim.Value;
        }

        /// <summary>
        /// The value of key in the meta text, or null when the key is absent.
        /// </summary>
        public static string TryGetMetaValue(this string meta, string key)
        {
            var prefix = key + "=";
            var seg = (meta ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(s => s.StartsWith(prefix));
            return seg?.Substring(prefix.Length);
        }

        /// <summary>
        /// Sets key to value in the meta text, keeping the other pairs in their order.
        /// </summary>
        public static string AddOrUpdateDocumentMeta(this string meta, string key, string value)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            foreach (var seg in (meta ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = seg.IndexOf('=');
                if (index > 0)
                {
                    pairs.Add(new KeyValuePair<string, string>(seg.Substring(0, index), seg.Substring(index + 1)));
                }
            }
            var existing = pairs.FindIndex(p => p.Key == key);
            if (existing >= 0)
            {
                pairs[existing] = new KeyValuePair<string, string>(key, value);
            }
            else
            {
                pairs.Add(new KeyValuePair<string, string>(key, value));
            }
            return string.Join(";", pairs.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>
        /// Puts the parts of a data source document's meta in the order it is written in: the
        /// DSC_ALLOW_APPEND_DATA part first, then DSC_PROVIDER, then the other parts in the order
        /// they had.
        /// </summary>
        public static void CorrectMetaPartsOrder(List<string> parts)
        {
            string[] leadingKeys = { "DSC_ALLOW_APPEND_DATA", "DSC_PROVIDER" };
            var ordered = leadingKeys
                .SelectMany(key => parts.Where(p => p.StartsWith(key + "=", StringComparison.Ordinal)))
                .ToList();
            ordered.AddRange(parts.Where(p => !ordered.Contains(p)));
            parts.Clear();
            parts.AddRange(ordered);
        }

        /// <summary>
        /// A table name of a mapping file names a table, so it may not be blank.
        /// </summary>
        public static bool IsValidMappingTableName(string name) => !string.IsNullOrWhiteSpace(name);

        /// <summary>
        /// A field name of a mapping file names a column, so it may not be blank.
        /// </summary>
        public static bool IsValidMappingColumnName(string name) => !string.IsNullOrWhiteSpace(name);
    }
}
