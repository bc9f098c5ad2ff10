/*
 * Escapes values placed into LDAP search filters by replacing special characters with a backslash
 * and their hex code, and returns the input unchanged when none occur.
 */
using System;
using System.Text;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal static class Utils
    {
        private static readonly char[] CharsToEscape = new[] { '(', ')', '*', '\\', '/', ',' };

        internal static string EscapeFilterValue(string value)
        {
            // A null value throws here, since IndexOfAny is called on it.
            var index = value.IndexOfAny(CharsToEscape);
            // No escaping needed?
            if (index == -1)
            {
                return value;
            }

            var builder = new StringBuilder(2 * value.Length);
            //Buffer for escaped text with worst case scenario

            // Copy previous characters w/o modification (if any)
            builder.Append(value.Substring(0, index));
            // Copy and escape all remaining characters.
            for (var i = index; i < value.Length; i++)
            {
                // Is this character to escape?
                index = Array.IndexOf(CharsToEscape, value[i]);
                if (index >= 0)
                {
                    // Escape it...
                    builder.Append('\\');
                    // Every character in the set is ASCII, so the byte cast keeps its full code: (
                    // becomes \28 and a(b becomes a\28b.
                    builder.Append(((byte)value[i]).ToString("x2"));
                }
                else
                {
                    // keep it as is
                    builder.Append(value[i]);
                }
            }

            return builder.ToString();
        }
    }
}
