#nullable enable

using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{

    /// <summary>
    /// represents all the resources in a single repository zip file
    /// </summary>
    public class RepoResourceBundle
    {
        /// <summary>
        /// The repository name which is used as the root folder name in the zip file.
        /// </summary>
        public string RepoKey { get; set; }

        /// <summary>
        /// the relative paths of the resource files in the zip file.
        /// the resource file is a ts or json file which exports or returns a resource object.
        /// </summary>
        public List<string> FullNames { get; set; }

        /// <summary>
        /// the resource config script file relative path.
        /// the resource config script file is typically located in the directory "src/config/resource.ts",
        /// which is a ts file which provides the resource config information in an object.
        /// </summary>
        public string? ResourceConfig { get; set; }

        /// <summary>
        /// Splits the zip's file list into the resource config script and the resource files.
        /// Matching is a substring test on the full path, so any path containing the config entry
        /// name counts as config.
        /// </summary>
        public RepoResourceBundle(string repoKey, List<string> fullNames)
        {
            // Takes the first match only. With none, ResourceConfig stays null and every path
            // remains in FullNames.
            var resourceConfigFullName = fullNames.FirstOrDefault(n => n.Contains(Utils.RESOURCE_CONFIG_ENTRY));

            RepoKey = repoKey;
            // Builds a new list, so the caller's list is left as it was and the config file never
            // appears among the resource files.
            FullNames = fullNames.Where(n =>!n.Contains(Utils.RESOURCE_CONFIG_ENTRY)).ToList();
            ResourceConfig = resourceConfigFullName;
        }
    }
}
