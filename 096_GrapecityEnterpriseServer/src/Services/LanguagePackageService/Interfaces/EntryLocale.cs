#nullable enable

using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces
{
    /// <summary>
    /// Namespace and target keys of an entry resource file, with its locale data filled in later
    /// when present.
    /// </summary>
    public class EntryLocale
    {
        public EntryLocale(List<string> targetKeys, string nameSpace)
        {
            TargetKeys = targetKeys;
            NameSpace = nameSpace;
        }

        /// <summary>
        /// The key in the payload, if rootObjectName exists in the data, it represents the content of the entry file, otherwise there is no content for this key.
        /// </summary>
        public List<string> TargetKeys { get; set; }

        /// <summary>
        /// The namespace of the resource file.
        /// </summary>
        public string NameSpace { get; set; }

        public string? LocaleData { get; set; }
    }
}
