/*
 * Describes a custom language package keyed by its indexed language code. It carries display
 * names, authoring data, timestamps, version strings and a reference language.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public class CustomLanguagePackage : ICloneable
    {
        [Index(true)]
        public string LanguageCode { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Author { get; set; }
        public DateTime PublishTime { get; set; }
        public DateTime CreatedTime { get; set; }
        public string CreatedBy { get; set; }
        public DateTime ModifiedTime { get; set; }
        public string ModifiedBy { get; set; }
        public string Version { get; set; }
        public string CyravexVersion { get; set; }
        public string ReferenceLanguage { get; set; }

        /// <summary>
        /// Returns a copy made by assigning every property. All of them are strings or DateTime
        /// values, so the copy shares nothing mutable with the original. A property added to the
        /// class must also be added here, or clones will silently lose it.
        /// </summary>
        public object Clone()
        {
            CustomLanguagePackage package = new CustomLanguagePackage
            {
                LanguageCode = this.LanguageCode,
                Name = this.Name,
                DisplayName = this.DisplayName,
                Author = this.Author,
                PublishTime = this.PublishTime,
                CreatedTime = this.CreatedTime,
                CreatedBy = this.CreatedBy,
                ModifiedTime = this.ModifiedTime,
                ModifiedBy = this.ModifiedBy,
                Version = this.Version,
                CyravexVersion = this.CyravexVersion,
                ReferenceLanguage = this.ReferenceLanguage
            };
            return package;
        }
    }
}
