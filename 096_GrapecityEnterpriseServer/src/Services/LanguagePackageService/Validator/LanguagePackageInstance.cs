using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using System.IO.Compression;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    /// <summary>
    /// A language package uploaded by the user, which will be verified and parsed.
    /// </summary>
    public class LanguagePackageInstance
    {
        /// <summary>
        /// Pairs the parsed manifest with the open archive so that every validator in the chain
        /// reads the same entries. The archive is not disposed here.
        /// </summary>
        public LanguagePackageInstance(PackageManifest manifest, ZipArchive archive)
        {
            this.Manifest = manifest;
            this.Archive = archive;
        }

        /// <summary>
        /// The archive file of the language package.
        /// </summary>
        public ZipArchive Archive { get; set; }

        /// <summary>
        /// the package manifest information within the language package.
        /// </summary>
        public PackageManifest Manifest { get; set; }
    }
}
