/*
 * Holds language package metadata with the custom package's fields except DisplayName and
 * ReferenceLanguage, and with no index annotations.
 */
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public class OfficialLanguagePackage : ICloneable
    {
        public string LanguageCode { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public DateTime PublishTime { get; set; }
        public DateTime CreatedTime { get; set; }
        public string CreatedBy { get; set; }
        public DateTime ModifiedTime { get; set; }
        public string ModifiedBy { get; set; }
        public string Version { get; set; }
        public string CyravexVersion { get; set; }

        /// <summary>
        /// Copies each of the ten properties by assignment. They are strings and DateTime values,
        /// so nothing mutable is shared. A new property must be added here too, or clones will drop
        /// it.
        /// </summary>
        public object Clone()
        {
            OfficialLanguagePackage package = new OfficialLanguagePackage
            {
                LanguageCode = this.LanguageCode,
                Name = this.Name,
                Author = this.Author,
                PublishTime = this.PublishTime,
                CreatedTime = this.CreatedTime,
                CreatedBy = this.CreatedBy,
                ModifiedTime = this.ModifiedTime,
                ModifiedBy = this.ModifiedBy,
                Version = this.Version,
                CyravexVersion = this.CyravexVersion
            };
            return package;
        }
    }
}
