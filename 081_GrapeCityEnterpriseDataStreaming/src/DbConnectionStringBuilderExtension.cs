using System;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// DbConnectionStringBuilder extension class
    /// </summary>
    internal static class DbConnectionStringBuilderExtension
    {
        /// <summary>
        /// Get config value of connection string by key
        /// </summary>
        /// <param name="builder">object DbConnectionStringBuilder</param>
        /// <param name="section">key</param>
        /// <param name="mustHave">true means section must have</param>
        /// <param name="notNull">true means section can not be null or empty value</param>
        /// <returns>config value</returns>
        public static string GetConfig(this DbConnectionStringBuilder builder, string section, bool mustHave, bool notNull)
        {
            // TryGetValue leaves value null when the key is absent, so an absent optional key
            // falls through to the empty-string return below.
            var hasValue = builder.TryGetValue(section, out var value);
            if (mustHave && !hasValue)
            {
                throw new ArgumentException($"{section} is a must-have config section in connection string.");
            }

            // A value that is not a string also counts as empty here, because the 'as' cast yields
            // null.
            if (notNull && (value == null || string.IsNullOrEmpty(value as string)))
            {
                throw new ArgumentException($"{section} can not be null or empty value in connection string.");
            }

            // Never returns null. Absent or non-string values come back as an empty string.
            return value == null ? string.Empty : (value as string ?? string.Empty);
        }
    }
}
