/*
 * Holds translation tables as a list of languages, each with its own key/value list, and
 * deep-copies the whole tree through Clone.
 */
namespace Belrovan.SharedResources.Plugin
{
    using System.Collections.Generic;
    using System.Linq;
    using System;

    public class LanguageResource : ICloneable
    {
        public List<Languages> languagesList { get; set; }
        public LanguageResource()
        {
            languagesList = new List<Languages>();
        }

        /// <summary>
        /// Clones each language in turn. A null list becomes an empty one, while a null element in
        /// the list throws when Clone is called on it.
        /// </summary>
        public object Clone()
        {
            return new LanguageResource()
            {
                languagesList = this.languagesList?.Select(lang => lang.Clone()).Cast<Languages>().ToList() ?? new List<Languages>()
            };
        }
    }

    public class Languages : ICloneable
    {
        public string Name { get; set; }
        public List<LanguageValue> Values { get; set; }
        public Languages()
        {
            Values = new List<LanguageValue>();
        }

        /// <summary>
        /// Copies Name and clones each value the same way, so edits to the copy never reach the
        /// source.
        /// </summary>
        public object Clone()
        {
            return new Languages()
            {
                Name = this.Name,
                Values = this.Values?.Select(v => v.Clone()).Cast<LanguageValue>().ToList() ?? new List<LanguageValue>()
            };
        }
    }

    public class LanguageValue : ICloneable
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public object Clone()
        {
            return new LanguageValue()
            {
                Key = this.Key,
                Value = this.Value
            };
        }
    }
}
