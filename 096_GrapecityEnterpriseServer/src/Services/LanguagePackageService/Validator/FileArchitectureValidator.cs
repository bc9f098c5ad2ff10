/*
 * Checks that a language package's archive holds exactly the files its resource configs list for
 * the manifest's reference language. Archive file paths, excluding directories, manifests and
 * configs, are compared as sorted sequences with the config-listed paths. Any file missing from
 * the archive, or present but unlisted, is recorded as a FileCountError warning. The result is
 * always reported as passing, together with the collected warnings.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using Microsoft.Extensions.Configuration;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    public class FileArchitectureValidator : AbstractLanguagePackageValidator
    {
        public FileArchitectureValidator(IOfficialLanguagePackageManagementService officialLangPackService, IConfiguration configure, IStorageSession session) : base(officialLangPackService, configure, session)
        {
        }

        public override async Task<ValidateResult> ValidateInnerAsync(LanguagePackageInstance packageInstance)
        {
            ValidateResult res = await ValidateSelfWithResourceConfigAsync(packageInstance);
            return res;
        }

        public async Task<ValidateResult> ValidateSelfWithResourceConfigAsync(LanguagePackageInstance packageInstance)
        {
            // Entries with an empty Name are directory entries; the manifest and config files are
            // excluded by file name wherever they sit in the archive.
            var uploadFiles = packageInstance.Archive.Entries.Where(e =>
                !string.IsNullOrEmpty(e.Name) && e.Name != Utils.RESOURCE_CONFIG_ENTRY && e.Name != Utils.MANIFEST_ENTRY
            ).Select(e => e.FullName).ToList();
            var resourceFiles = await Utils.ExtractResourceFilesAsync(packageInstance.Archive, packageInstance.Manifest.ReferenceLanguage);
            var resourceConfigFiles = resourceFiles.Select(rf => rf.Name).ToList();

            var orderedResFiles = resourceConfigFiles.OrderBy(f => f);
            var orderedUploadFiles = uploadFiles.OrderBy(f => f);
            // 文件比较
            var isEqual = orderedResFiles.SequenceEqual(orderedUploadFiles);
            if (!isEqual)
            {
                var lackFiles = resourceConfigFiles.Except(uploadFiles).ToList();
                var uselessFiles = uploadFiles.Except(resourceConfigFiles).ToList();
                if (uselessFiles.Count > 0 || lackFiles.Count > 0)
                {
                    var vErr = new ValidateWarning(Utils.LanguagePackageError.FileCountError,
                        "file count is not equal to the resource config file", (lackFiles, uselessFiles));
                    _ownValidateWarnings.Add(vErr);
                }

            }


            // 返回失败说明信息
            return new ValidateResult(true, _ownValidateWarnings);
        }
    }
}
