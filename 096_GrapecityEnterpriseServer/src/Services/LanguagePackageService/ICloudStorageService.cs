/*
 * Fetches a named blob from cloud storage as a readable stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService
{
    public interface ICloudStorageService
    {
        Task<Stream> DownloadBlobAsync(string file);
    }
}
