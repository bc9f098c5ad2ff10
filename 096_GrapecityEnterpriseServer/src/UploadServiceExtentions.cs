/*
 * Runs a plugin's document validation against a file on disk. The incoming stream is first spooled
 * to a temporary file named with a fresh GUID, which is deleted once the plugin returns.
 */
using Grapecity.Enterprise.Server.Plugins;
using Microsoft.Extensions.Configuration;
using System.IO;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server
{
    public static class UploadServiceExtentions
    {
        /// <summary>
        /// Validate the specified document by a plugin.
        /// </summary>
        public static async Task<ValidationResult> ValidateDocumentAsync(this IServerPlugin plugin, IConfiguration configuration, ValidationContext context,
            Stream fileContent)
        {
            // With no configured directory, the folder of the entry assembly is used, and either
            // folder is created when missing.
            var tempFileDir = configuration["Upload:TempDirectoryPath"];
            if (string.IsNullOrEmpty(tempFileDir))
            {
                var systemDir = System.Reflection.Assembly.GetEntryAssembly().Location;
                tempFileDir = new System.IO.FileInfo(systemDir).Directory.FullName;
            }
            if (!Directory.Exists(tempFileDir))
            {
                Directory.CreateDirectory(tempFileDir);
            }
            string file = Path.Combine(tempFileDir, System.Guid.NewGuid().ToString());
            FileInfo fi = new FileInfo(file);

            using (var fs = fi.OpenWrite())
            {
                // Copying starts at the stream's current position, so a stream already read to its
                // end yields an empty file.
                await fileContent.CopyToAsync(fs);
                await fs.FlushAsync();
            }

            var result = await plugin.ValidateDocument(context, fi);

            try
            {
                // Delete failures are swallowed so that the validation result is still returned.
                fi.Delete();
            }
            catch
            {
            }

            return result;
        }
    }
}
