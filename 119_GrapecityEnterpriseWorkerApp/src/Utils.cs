using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace Grapecity.Enterprise.WorkerApp
{
    public static class Utils
    {
        /// <summary>
        /// Ids of documents kept in the server's local store (api/store) instead of the document
        /// storage, in the way drafts carry "draft-".
        /// </summary>
        private const string TemporaryIdPrefix = "temp-";

        /// <summary>
        /// "temp-{storeId}" gives true and the store id; any other id gives false and null.
        /// </summary>
        public static bool TryParseTemporaryId(string id, out string temporaryId)
        {
            if (!string.IsNullOrEmpty(id) && id.StartsWith(TemporaryIdPrefix, StringComparison.Ordinal) && id.Length > TemporaryIdPrefix.Length)
            {
                temporaryId = id.Substring(TemporaryIdPrefix.Length);
                return true;
            }
            temporaryId = null;
            return false;
        }

        /// <summary>
        /// Reads a setting converted to T (invariant culture; enum names ignore case). A missing,
        /// empty or unconvertible value gives false.
        /// </summary>
        public static bool TryGetValue<T>(NameValueCollection settings, string key, out T value)
        {
            value = default;
            var text = settings?[key];
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            try
            {
                if (typeof(T).IsEnum)
                {
                    if (!Enum.TryParse(typeof(T), text, true, out var enumValue))
                    {
                        return false;
                    }
                    value = (T)enumValue;
                    return true;
                }
                value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, text);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException || ex is OverflowException)
            {
                return false;
            }
        }

        /// <summary>
        /// The target of a report hyperlink; an empty result means the item gets no link.
        /// </summary>
        public static string GetHyperLinkTarget(string hyperLink)
        {
            return string.IsNullOrWhiteSpace(hyperLink) ? string.Empty : hyperLink.Trim();
        }
    }
}
