#nullable enable

using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces
{
    /// <summary>
    /// A single language's entry in the resource config, listing the files that carry its
    /// resources.
    /// </summary>
    public class ResourceItem
    {
        /// <summary>
        /// The language code
        /// </summary>
        public string Lng { get; set; }

        /// <summary>
        /// The partial resource file descriptors which presents the part of the resources for the language.
        /// In the absent of TargetKeys in the file description, the resources and namespace are automatically resolved from the resource object order and the index in the order array.
        /// The value of the namespace is the upper camber representing the resource file name.
        /// </summary>
        public List<ResourceFile>? Files { get; set; }
    }
}
