using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Grapecity.Enterprise.Server.Services.ImportExportService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Imports the export packages (.zip with an export.manifest) shipped beside the server into
    /// the storage, through the same ImportService the admin import page uses. Each kind of
    /// built-in data has its own folder under the program folder (see <see cref="FolderOf"/>).
    /// The importer's existence check (plug-ins' ValidateDocumentExistence) decides per document
    /// whether it is created, replaced or reused, so running it again on every start is safe.
    /// A missing folder means nothing to import. Errors are logged, never thrown: startup goes on.
    /// Written for the build from the callers in AppExtensions and AuditLogController.
    /// </summary>
    public static class BuiltInDataImporter
    {
        public enum ImportType
        {
            SampleFiles,
            SystemTheme,
            OfficialLanguagePackage,
            AuditLogDocuments,
        }

        /// <summary>Folder (relative to the program folder) holding the packages of one kind.</summary>
        public static string FolderOf(ImportType type) => type switch
        {
            ImportType.SampleFiles => "SampleFiles",
            ImportType.SystemTheme => "SystemThemes",
            ImportType.OfficialLanguagePackage => "OfficialLanguagePackages",
            ImportType.AuditLogDocuments => "AuditLogDocuments",
            _ => throw new ArgumentOutOfRangeException(nameof(type)),
        };

        public static async Task Execute(IServiceProvider services, ImportType type, Action postImportAction = null)
        {
            using var scope = services.GetRequiredService<IServiceScopeFactory>().CreateScope();
            var sp = scope.ServiceProvider;
            var logger = sp.GetRequiredService<ILoggerFactory>().CreateLogger(typeof(BuiltInDataImporter));
            try
            {
                var baseDir = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location) ?? AppContext.BaseDirectory;
                var folder = Path.Combine(baseDir, FolderOf(type));
                if (!Directory.Exists(folder))
                {
                    // AuditLogController works with a path relative to the current directory.
                    folder = Path.GetFullPath(FolderOf(type));
                }
                if (!Directory.Exists(folder))
                {
                    logger.LogInformation("No built-in {Type} folder ({Folder}); nothing to import.", type, folder);
                    return;
                }

                var importService = sp.GetRequiredService<IImportService>();
                var plugins = sp.GetRequiredService<ILicensedPlugins>();
                var auditLogService = sp.GetService<IAuditLogService>();
                var zips = Directory.GetFiles(folder, "*.zip", SearchOption.TopDirectoryOnly).OrderBy(p => p, StringComparer.Ordinal);
                foreach (var zip in zips)
                {
                    try
                    {
                        ImportContext context;
                        using (var fs = File.OpenRead(zip))
                        {
                            context = importService.ParseImportStream(fs, out _, out _);
                        }
                        context.Plugins = plugins;
                        context.AuditLogService = auditLogService;
                        context.Logger = logger;
                        if (!context.SwitchToNewStatus(ImportStatus.Importing, ImportStatus.Uploaded))
                        {
                            continue;
                        }
                        await context.ImportFunc(new ProcessImportingContext(context, Guid.NewGuid().ToString("N")));
                        logger.LogInformation("Imported built-in {Type} package {File}.", type, Path.GetFileName(zip));
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Importing built-in {Type} package {File} failed.", type, Path.GetFileName(zip));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Importing built-in {Type} data failed.", type);
            }
            finally
            {
                postImportAction?.Invoke();
            }
        }
    }
}
