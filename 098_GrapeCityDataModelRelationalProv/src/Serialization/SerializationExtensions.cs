/*
 * Packs a list of strings, nulls included, into one delimited string and unpacks it again.
 * JoinEscaped puts a backslash before every backslash and delimiter inside a value, and writes a
 * null as a backslash followed by NullValue. SplitEscaped reverses this with a small state
 * machine.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GrapeCity.DataModel.RelationalProvider.Serialization
{
	internal static class SerializationExtensions
	{
		private const string NullValue = "0";

		// Joins escaped string with a delimiter. The delimiter should not be 0.
		public static string JoinEscaped(this IEnumerable<string> values, char delimiter)
		{
			// Backslash is the escape character, so it cannot also serve as the delimiter.
			if (delimiter == '\\')
			{
				throw new ArgumentException("The '\\' char is not acceptable.", nameof(delimiter));
			}

			var sb = new StringBuilder();
			var first = true;
			foreach (var value in values)
			{
				if (!first)
				{
					sb.Append(delimiter);
				}
				else
				{
					first = false;
				}

				if (value == null)
				{
					sb.Append("\\" + NullValue);
				}
				else
				{
					foreach (var c in value)
					{
						if ('\\' == c || delimiter == c)
						{
							sb.Append('\\');
						}
						sb.Append(c);
					}
				}
			}

			return sb.ToString();
		}

		// Splits a escaped string with the specified delimiter. The delimiter should not be 0.
		public static IEnumerable<string> SplitEscaped(this string value, char delimiter)
		{
			if (delimiter == '\\')
			{
				throw new ArgumentException("The '\\' char is not acceptable.", nameof(delimiter));
			}

			// A null or empty input yields no items at all.
			if (string.IsNullOrEmpty(value))
			{
				yield break;
			}

			var item = new StringBuilder();
			var isEscaped = false;
			var matchIndex = 0;
			foreach (var c in value)
			{
				if (isEscaped)
				{
					if (matchIndex < NullValue.Length && c == NullValue[matchIndex])
					{
						matchIndex++;
						continue;
					}

					isEscaped = false;
					// At this point the null marker is complete. The character after it, normally
					// the delimiter, is consumed and null is yielded. For example, a,\0,b split on
					// ',' yields "a", then null, then "b".
					if (matchIndex == NullValue.Length)
					{
						matchIndex = 0;
						yield return null;
						continue;
					}

					// Any other escaped character is taken literally, so \, becomes , and \\
					// becomes \.
					matchIndex = 0;
				}
				else
				{
					if ('\\' == c)
					{
						isEscaped = true;
						continue;
					}

					if (delimiter == c)
					{
						yield return item.ToString();
						item = new StringBuilder();
						continue;
					}
				}

				item.Append(c);
			}

			if (matchIndex == NullValue.Length)
			{
				yield return null;
			}
			else
			{
				yield return item.ToString();
			}
		}

	}
}
