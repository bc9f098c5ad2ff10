#nullable enable

using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces
{
    /// <summary>
    /// Locale data grouped under one namespace. The properties start null because the constructor
    /// sets nothing.
    /// </summary>
    public class LocalData
    {
        public LocalData()
        {
        }

        /// <summary>
        /// The namespace of the entry key
        /// </summary>
        public string NameSpace { get; set; }

        public List<string> LocaleData { get;set; }
    }
}
