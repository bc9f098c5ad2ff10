/*
 * Derives a per-request copy of a format's config whose file extension follows the merged request
 * settings, leaving the shared registry entry untouched.
 */
using System.Collections.Specialized;
using Grapecity.Enterprise.WorkerApp;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    public partial class ExportController
    {
        internal static ExtensionConfig GetOverridenExtensionConfig(ExtensionConfig extensionConfig, NameValueCollection settings)
        {
            var overridenConfig = extensionConfig.Clone();
            if (IsTOCAutoUpdateSettings(settings))
            {
                overridenConfig.FileExtension = ".docm";
            }
            if (IsXlsSettings(settings))
            {
                overridenConfig.FileExtension = ".xls";
            }
            if (IsCsvDataSettings(settings))
            {
                overridenConfig.FileExtension = ".zip";
            }
            // Checks run in order and the last match wins, e.g. FileFormat csv together with
            // Extension txt ends as ".txt".
            if (Utils.TryGetValue<string>(settings, "Extension", out var extension))
            {
                overridenConfig.FileExtension = "." + extension;
            }

            return overridenConfig;
        }
    }
}
