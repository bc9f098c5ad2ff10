/*
 * Splits a parameter value into fields at commas, CSV style. A field that starts with optional
 * whitespace and a double quote is read by QuoteDelimitedFieldBuilder, and any other field runs to
 * the next comma. The whitespace characters and a regex character class are built lazily from a
 * code table, leaving out any delimiter character. Malformed or unterminated quoted fields raise
 * QueryException.ParameterValueFormatError, which carries the parameter name and the whole value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>Builds fields from string values that are delimited by regular expressions.</summary>
    /// <remarks>
    /// Conforms to RFC 4180 (http://tools.ietf.org/html/rfc4180).
    /// </remarks>
    internal class ValuesParser
    {
        /// <summary>
        /// Accepts both the signed and unsigned 16-bit ranges and masks to 16 bits, so -1 becomes
        /// U+FFFF. Anything outside those ranges throws.
        /// </summary>
        private static char ChrW(Int32 CharCode)
        {
            if ((CharCode < -32768) | (CharCode > 65535))
            {
                throw new ArgumentOutOfRangeException("CharCode");
            }

            return Convert.ToChar(CharCode & 0xFFFF);
        }

        /// <summary>
        /// Character codes for characters that might be recognized as "whitespace" by the regular expression \s.
        /// </summary>
        /// <remarks>
        /// This list is culled from the table at http://www.fileformat.info/info/unicode/category/Zs/list.htm.
        /// </remarks>
        private static int[] m_WhitespaceCodes = new[]
        {
            0x0009,
            0x000B,
            0x000C,
            0x0020,
            0x0085,
            0x00A0,
            0x1680,
            0x2000,
            0x2001,
            0x2002,
            0x2003,
            0x2004,
            0x2005,
            0x2006,
            0x2007,
            0x2008,
            0x2009,
            0x200A,
            0x200B,
            0x2028,
            0x2029,
            0x3000,
            0xFEFF
        };

        private static string WhitespaceCharacters => m_WhitespaceCharacters.Value;

        /// <summary>
        /// Lazy defers this until first use, after all static initializers have run. A direct
        /// initializer here would run before m_Delimiters below is assigned, and
        /// CharacterIsInDelimiter would then fail on null.
        /// </summary>
        private static Lazy<string> m_WhitespaceCharacters = new(() =>
        {
		    var WhitespaceCharactersBuilder = new System.Text.StringBuilder();
		    foreach (var whitespaceCode in m_WhitespaceCodes)
		    {
			    var whitespaceCharacter = ChrW(whitespaceCode);
				if (!CharacterIsInDelimiter(whitespaceCharacter))
                    WhitespaceCharactersBuilder.Append(whitespaceCharacter);
			}
            return WhitespaceCharactersBuilder.ToString();
	    });

        private static string[] m_Delimiters = new[] { "," };

        private static readonly Regex m_DelimiterRegex = new Regex(",",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static string WhitespacePattern => m_WhitespacePattern.Value;

        private static Lazy<string> m_WhitespacePattern = new(() =>
        {
		    var WhitespacePatternBuilder = new System.Text.StringBuilder();
		    foreach (var whitespaceCode in m_WhitespaceCodes)
		    {
			    var whitespaceCharacter = ChrW(whitespaceCode);
				if (!CharacterIsInDelimiter(whitespaceCharacter))
                    WhitespacePatternBuilder.Append("\\u" +
                                                   whitespaceCode.ToString("X4", System.Globalization.CultureInfo
                                                       .InvariantCulture));
		    }
		    return WhitespacePatternBuilder.ToString();
	    });

        /// <summary>
        /// \G anchors the match at the index passed to Match. Only whitespace followed by a quote
        /// starting at the current position counts, not a quote later in the string.
        /// </summary>
        private static Lazy<Regex> m_BeginQuotesRegex = new(() =>
        {
		    var BeginQuotesRegexPattern = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "\\G[{0}]*\"",
                WhitespacePattern);
		    var regex = new Regex(BeginQuotesRegexPattern, RegexOptions.Compiled | RegexOptions.CultureInvariant);
		    return regex;
	    });

        private static Regex BeginQuotesRegex => m_BeginQuotesRegex.Value;

        private static bool CharacterIsInDelimiter(char testCharacter)
        {
            foreach (var delimiterPart in m_Delimiters)
            {
                if (delimiterPart.IndexOf(testCharacter) > -1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// value must be non-null. Examples: "a,b" gives [a, b], and ",a" gives ["", a]. "a," gives
        /// [a] because the loop stops at the end, and an empty string gives an empty array.
        /// Unquoted fields keep their surrounding whitespace.
        /// </summary>
        public static string[] Parse(string name, string value)
        {
            var index = 0;
            var fields = new List<string>();
            while (index < value.Length)
            {
                var match = BeginQuotesRegex.Match(value, index);
                if (match.Success)
                {
                    // Skips the leading whitespace and the opening quote so the builder starts
                    // inside the field.
                    index = match.Index + match.Length;
                    var quoteBuilder = new QuoteDelimitedFieldBuilder(m_DelimiterRegex, WhitespaceCharacters);
                    quoteBuilder.BuildField(value, index);
                    if (quoteBuilder.MalformedLine)
                        throw QueryException.ParameterValueFormatError(name, value);
                    if (quoteBuilder.FieldFinished)
                    {
                        fields.Add(quoteBuilder.Field);
                        // Continues from the builder's reported Index plus DelimiterLength, which
                        // is past the closing quote and its delimiter.
                        index = quoteBuilder.Index + quoteBuilder.DelimiterLength;
                    }
                    else
                        throw QueryException.ParameterValueFormatError(name, value);
                }
                else
                {
                    match = m_DelimiterRegex.Match(value, index);
                    if (match.Success)
                    {
                        var field = value.Substring(index, match.Index - index);
                        fields.Add(field);
                        index = match.Index + match.Length;
                    }
                    else
                    {
                        // When no comma remains, the rest of the value is the last field.
                        var field = value.Substring(index);
                        fields.Add(field);
                        break;
                    }
                }
            }
            return fields.ToArray();
        }

    }
}
