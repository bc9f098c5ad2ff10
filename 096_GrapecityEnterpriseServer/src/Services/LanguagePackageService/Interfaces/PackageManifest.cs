using System;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces
{
    /// <summary>
    /// Language Package
    /// </summary>
    public class PackageManifest
    {
        /// <summary>
        /// Deserialized from manifest.json; ReferenceLanguage is filled in afterwards from the
        /// referenced package.
        /// </summary>
        public PackageManifest() { }

        // edition=en or cn
        public string Edition { get; set; }

        // BCP 47 language tag
        public string LanguageCode { get; set; }

        // user defined package name
        public string? Name { get; set; }

        // user defined package author
        public string? Author { get; set; }

        // release time created by user
        public DateTime PublishTime { get; set; }

        // created time
        public DateTime CreatedTime { get; set; }

        public string CreatedBy { get; set; }

        public DateTime ModifiedTime { get; set; }

        public string ModifiedBy { get; set; }

        // 0.0.0.1
        public string? Version { get; set; }

        /// <summary>
        /// The Cyravex version the package is suitable for.
        /// </summary>
        public string? CyravexVersion { get; set; }

        /// <summary>
        /// This is not in the manifest.json file. it is parsed from the referenced package.
        /// The language code of the reference language package which the current language pack was built upon.
        /// </summary>
        public string ReferenceLanguage { get; set; }

        /// <summary>
        /// convert to CustomLanguagePack and set the DisplayName
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns></returns>
        public Grapecity.Enterprise.Server.Storage.CustomLanguagePackage ToCustomLanguagePack(string displayName) 
        {
            // Carries over every manifest field except Edition, and adds the given display name.
            return new Grapecity.Enterprise.Server.Storage.CustomLanguagePackage
            {
                LanguageCode = this.LanguageCode,
                Name = this.Name,
                DisplayName = displayName,
                Author = this.Author,
                PublishTime = this.PublishTime,
                CreatedTime = this.CreatedTime,
                CreatedBy = this.CreatedBy,
                ModifiedTime = this.ModifiedTime,
                ModifiedBy = this.ModifiedBy,
                Version = this.Version,
                CyravexVersion = this.CyravexVersion,
                ReferenceLanguage = this.ReferenceLanguage,
            };
        }
        
        /// <summary>
        /// Unlike the custom pack, this leaves out ReferenceLanguage and DisplayName as well as
        /// Edition.
        /// </summary>
        public Grapecity.Enterprise.Server.Storage.OfficialLanguagePackage ToOfficialLanguagePack()
        {
            return new Grapecity.Enterprise.Server.Storage.OfficialLanguagePackage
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
        }
    }
}
