/*
 * Replaces markers in a template with values from a dictionary, formatted with the given culture.
 * When detectUrl is set, values are HTML-encoded and absolute http, https or mailto URI strings
 * become anchor links.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    public sealed class TemplateProcessor
    {
        /// <summary>
        /// Matches &amp;{name}, &amp;{name:format}, a bare &amp;name, and the same forms with the
        /// ampersand escaped as &amp;amp;. Example: "&amp;{Date:yyyy-MM-dd}" gives marker Date and
        /// format yyyy-MM-dd; the bare form never carries a format.
        /// </summary>
        private static readonly Regex _matchMarker = new Regex("&(amp;)?{(?<marker>[\\w]+)(:(?<format>[^}]+))?}|&(amp;)?(?<marker>[\\w]+)",
                                                               RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static String Process(String template, IDictionary<String, Object> markers, CultureInfo culture, Boolean detectUrl = false)
        {
            // A null template or dictionary returns the template unchanged.
            if (markers == null || template == null)
            {
                return template;
            }

            template = _matchMarker.Replace(
                template,
                match =>
                {
                    String markerName = match.Groups["marker"].Value;
                    // The lookup uses the dictionary's own comparer; IgnoreCase only affects the
                    // pattern. Unknown markers are left in the text as written.
                    if (markers.ContainsKey(markerName))
                    {
                        Object obj = markers[markerName];
                        // With detectUrl on, an absolute http, https or mailto URI string becomes a link. The same
                        // encoded text is used for both the href and the visible text.
                        if (detectUrl && (obj is String) && Uri.TryCreate(obj as String, UriKind.Absolute, out Uri uri)
                            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto))
                        {
                            String encodedUrl = WebUtility.HtmlEncode((String)obj);
                            return $"<a href=\"{encodedUrl}\">{encodedUrl}</a>";
                        }
                        else if (obj is IFormattable)
                        {
                            // With no format group the format is an empty string, which gives the
                            // value's default formatting in the given culture. The detectUrl flag
                            // also turns on HTML encoding.
                            return Encode(((IFormattable)obj).ToString(match.Groups["format"].Value, culture), detectUrl);
                        }
                        else
                        {
                            // Convert.ToString turns a null value into an empty string, so a
                            // marker mapped to null disappears from the output.
                            return Encode(Convert.ToString(obj, culture), detectUrl);
                        }
                    }
                    return match.Value.ToString();
                });
            return template;
        }

        private static String Encode(String value, Boolean html)
        {
            return html ? WebUtility.HtmlEncode(value) : value;
        }
    }
}
