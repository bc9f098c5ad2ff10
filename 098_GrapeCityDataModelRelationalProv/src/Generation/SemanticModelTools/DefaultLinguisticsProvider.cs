/*
 * Splits identifier-style phrases into capitalized words and converts the last word of a phrase
 * between singular and plural English forms. A static constructor loads an embedded table of
 * singular/plural pairs into two case-insensitive lookups that the singular and plural routines
 * consult before falling back to suffix rules. Table hits copy the input's capital letters onto
 * the result; rule-based results keep the input's own casing.
 */
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Resources;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    internal class DefaultLinguisticsProvider : ILinguisticsProvider
    {
        private static readonly char[] Separators = { '_', ' ' };
        /// <summary>
        /// 'y' counts as a vowel, so suffix rules treat "ay", "oy" and similar endings as
        /// vowel-led.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<char> Vowels = new System.Collections.Generic.HashSet<char> { 'a', 'e', 'i', 'o', 'u', 'y' };

        /// <summary>
        /// Singulars maps a plural to its singular and Plurals maps a singular to its plural; both
        /// ignore case, so "Child" finds a "child" key.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> Singulars = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        private static readonly System.Collections.Generic.Dictionary<string, string> Plurals = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        static DefaultLinguisticsProvider()
        {
            using (var reader = new System.IO.StringReader(EmbeddedResourceManager.Plural))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Each line is split at its first space into singular and plural; a line
                    // without a space is skipped.
                    var index = line.IndexOf(" ");
                    if (index < 0)
                    {
                        continue;
                    }
                    var singular = line.Substring(0, index);
                    var plural = line.Substring(index + 1);                       
                    // The first pair for a given key wins; later duplicates in the table are
                    // ignored in each direction.
                    if (!Plurals.ContainsKey(singular))
                    {
                        Plurals.Add(singular, plural);
                    }
                    if (!Singulars.ContainsKey(plural))
                    {
                        Singulars.Add(plural, singular);
                    }
                }
            }
        }
        public string[] Split(string phrase)
        {
            // Empty pieces from leading or doubled separators are dropped, so every word below has
            // at least one character.
            var words = ProcessCamelCasing(phrase).Split(Separators, System.StringSplitOptions.RemoveEmptyEntries);
            // Acronyms stay all-caps only if some word longer than two letters is in normal title
            // case; "CustomerID" gives "Customer", "ID", but "CUSTOMER_ID" gives "Customer", "Id".
            var acronyms = false;
            foreach (var word in words)
            {
                if (word.Length > 2 && System.Char.IsUpper(word[0]) && System.Char.IsLower(word[1]))
                {
                    acronyms = true;
                }
            }
            for (var i = 0; i < words.Length; i++)
            {
                if (acronyms && IsAcronym(words[i]))
                {
                    continue;
                }
                // Non-acronym words become lower case with their first letter capitalized.
                var word = words[i].ToLower();
                words[i] = System.Char.ToUpper(word[0]) + word.Substring(1, word.Length - 1);
            }
            return words;
        }

        public string Singularize(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return word;
            }

            // Splitting on whitespace and rejoining with single spaces changes only the last word;
            // earlier words are kept as they are.
            var words = word.Split(null);
            var target = words[words.Length - 1];
            words[words.Length - 1] = SingularizeWord(target);
            return string.Join(" ", words);
        }

        private static string SingularizeWord(string word)
        {
            string value;
            // A known plural returns its table singular; a known singular is returned unchanged.
            if (Singulars.TryGetValue(word, out value))
            {
                return FixUpperCase(value, word);
            }
            if (Plurals.TryGetValue(word, out value))
            {
                return word;
            }
            if (!word.EndsWith("s", System.StringComparison.OrdinalIgnoreCase))
            {
                return word;
            }
            // Endings such as "ss" ("class") are treated as already singular.
            if (word.EndsWith("ss", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("xs", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("shs", System.StringComparison.OrdinalIgnoreCase))
            {
                return word;
            }
            // "categories" becomes "category".
            if (word.EndsWith("ies", System.StringComparison.OrdinalIgnoreCase))
            {
                return word.Substring(0, word.Length - 3) + "y";
            }
            // These sibilant endings drop "es", so "boxes" becomes "box" and "churches" becomes
            // "church".
            if (word.EndsWith("sses", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("zes", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("xes", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("shes", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("ches", System.StringComparison.OrdinalIgnoreCase))
            {
                return word.Substring(0, word.Length - 2);
            }
            // A vowel before "ys" or "os" drops only the "s": "days" becomes "day", "radios"
            // becomes "radio".
            if (word.Length > 2 && (word.EndsWith("ys", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("os", System.StringComparison.OrdinalIgnoreCase)) && IsVowel(word[word.Length - 3]))
            {
                return word.Substring(0, word.Length - 1);
            }
            // "heroes" becomes "hero".
            if (word.Length > 2 && word.EndsWith("es", System.StringComparison.OrdinalIgnoreCase) && System.Char.ToLower(word[word.Length - 3]) == 'o')
            {
                return word.Substring(0, word.Length - 2);
            }
            // Any other "es" loses only its "s": "bases" keeps its "e" ("base"), and so does
            // "houses" ("house").
            if (word.EndsWith("es", System.StringComparison.OrdinalIgnoreCase))
            {
                return word.Substring(0, word.Length - 1);
            }
            // A consonant before a final "s" drops it ("orders" becomes "order"); a vowel before
            // it, as in "status", leaves the word unchanged.
            if (word.Length > 1 && word.EndsWith("s", System.StringComparison.OrdinalIgnoreCase) && !IsVowel(word[word.Length - 2]))
            {
                return word.Substring(0, word.Length - 1);
            }

            return word;
        }

        public string Pluralize(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return word;
            }
            var words = word.Split(null);
            var target = words[words.Length - 1];
            words[words.Length - 1] = PluralizeWord(target);
            return string.Join(" ", words);
        }

        private static string PluralizeWord(string word)
        {
            string value;
            // A known singular returns its table plural; a known plural is returned unchanged.
            if (Plurals.TryGetValue(word, out value))
            {
                return FixUpperCase(value, word);
            }
            if (Singulars.TryGetValue(word, out value))
            {
                return word;
            }
            if (word.EndsWith("ss", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("x", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("z", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("sh", System.StringComparison.OrdinalIgnoreCase) || word.EndsWith("ch", System.StringComparison.OrdinalIgnoreCase))
            {
                return word + "es";
            }
            // This check is case-sensitive, so "CATEGORIES" passes on to the "y" and later rules.
            if (word.EndsWith("ies"))
            {
                return word;
            }
            // "day" becomes "days", while "category" becomes "categories".
            if (word.Length > 1 && word.EndsWith("y", System.StringComparison.OrdinalIgnoreCase))
            {
                return IsVowel(word[word.Length - 2]) ? word + "s" : word.Substring(0, word.Length - 1) + "ies";
            }
            // "radio" becomes "radios", "hero" becomes "heroes".
            if (word.Length > 1 && word.EndsWith("o", System.StringComparison.OrdinalIgnoreCase))
            {
                return IsVowel(word[word.Length - 2]) ? word + "s" : word + "es";
            }
            // Words of one character skip every rule from here on and come back unchanged.
            if (word.Length > 1 && !word.EndsWith("s", System.StringComparison.OrdinalIgnoreCase))
            {
                return word + "s";
            }
            // A word ending in a vowel followed by "ys" or "os", such as "days", is taken as
            // already plural; other "ys" or "os" endings get "es".
            if (word.Length > 1 && word.EndsWith("s", System.StringComparison.OrdinalIgnoreCase) && word.Length > 2)
            {
                if (System.Char.ToLower(word[word.Length - 2]) == 'y' || System.Char.ToLower(word[word.Length - 2]) == 'o')
                {
                    return word.Length > 2 && IsVowel(word[word.Length - 3]) ? word : word + "es";
                }
            }

            // A vowel before a final "s" is treated as singular, so "bus" becomes "buses" and
            // "status" becomes "statuses"; other words ending in "s", such as "orders" or
            // "houses", are returned unchanged.
            return word.Length > 1 && word.EndsWith("s", System.StringComparison.OrdinalIgnoreCase) && !word.EndsWith("es", System.StringComparison.OrdinalIgnoreCase) && word.Length > 2 && IsVowel(word[word.Length - 2]) ? word + "es" : word;
        }

        private static bool IsVowel(char c)
        {
            return Vowels.Contains(System.Char.ToLower(c));
        }

        private static string ProcessCamelCasing(string phrase)
        {
            var processed = new System.Collections.Generic.List<char>();

            for (var i = 0; i < phrase.Length - 1; i++)
            {
                // An underscore goes before an uppercase letter followed by a lowercase one, and
                // before a digit followed by a letter, so "2nd" stays one piece: "Line2nd" becomes
                // "Line__2nd".
                if (System.Char.IsUpper(phrase[i]) && System.Char.IsLower(phrase[i + 1]) || System.Char.IsDigit(phrase[i]) && System.Char.IsLetter(phrase[i + 1]))
                {
                    processed.Add('_');
                }

                processed.Add(phrase[i]);

                // An underscore goes after a lowercase letter followed by an uppercase one, and
                // after a letter followed by a digit; "CustomerID" becomes "_Customer_ID".
                if (System.Char.IsLower(phrase[i]) && System.Char.IsUpper(phrase[i + 1]) || System.Char.IsLetter(phrase[i]) && System.Char.IsDigit(phrase[i + 1]))
                {
                    processed.Add('_');
                }
            }

            // The loop stops one short so it can look ahead, so the last character is appended
            // here.
            processed.Add(phrase[phrase.Length - 1]);

            return new string(processed.ToArray());
        }

        /// <summary>
        /// Digits and symbols count as non-lowercase, so "ID" and "A1" both pass.
        /// </summary>
        private static bool IsAcronym(string word)
        {
            return word.All(x => !System.Char.IsLower(x));
        }

        /// <summary>
        /// Copies capitals from the input onto a table value at matching positions: "Child" with
        /// value "children" yields "Children", and "CHILD" yields "CHILDren", since only
        /// overlapping positions are changed.
        /// </summary>
        private static string FixUpperCase(string value, string original)
        {
            var chars = value.ToCharArray();
            for (var i = 0; i < chars.Length && i < original.Length; i++)
            {
                // A position changes only when the input letter is uppercase and its lowercase
                // form equals the value's character there.
                if (!System.Char.IsUpper(original[i]) || System.Char.ToLower(original[i]) != chars[i])
                {
                    continue;
                }
                chars[i] = original[i];

            }
            return new string(chars);
        }
    }
}
