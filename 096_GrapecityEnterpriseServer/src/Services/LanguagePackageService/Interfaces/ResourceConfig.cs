using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces
{
    /// <summary>
    /// Root object of the resource config script, with one item per language.
    /// </summary>
    public class ResourceConfig
    {
        /// <summary>
        /// a language and its resources contained by the current language package 
        /// </summary>
        public List<ResourceItem> Resources { get; set; }
    }
}
