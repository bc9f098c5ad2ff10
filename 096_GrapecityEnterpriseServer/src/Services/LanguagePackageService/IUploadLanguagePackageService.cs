using System.IO;
using System.IO.Compression;

using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService
{
    /// <summary>
    /// Contexts live in a cache keyed by session. Add stores one, TryGetContext finds it by
    /// SessionId, and Remove drops it.
    /// </summary>
    public interface IUploadLanguagePackageService
    {
        /// <summary>
        /// Add UploadPackContext.
        /// </summary>
        void Add(IUploadLanguagePackContext context);

        /// <summary>
        /// Create an IUploadLanguagePackContext.
        /// </summary>
        IUploadLanguagePackContext CreateContext(PackageManifest manifest, MemoryStream archiveStream);

        /// <summary>
        /// Remove UploadPackContext from Cache.
        /// </summary>
        void Remove(IUploadLanguagePackContext context);

        /// <summary>
        /// Get UploadPackContext via sessionId.
        /// </summary>
        bool TryGetContext(string sessionId, out IUploadLanguagePackContext context);
    }

    /// <summary>
    /// Only ArchiveBytes can be replaced after creation. SessionId and Manifest are read only.
    /// </summary>
    public interface IUploadLanguagePackContext
    {
        string SessionId { get; }
        PackageManifest Manifest { get; }
        byte[] ArchiveBytes { get; set; }
    }
}
