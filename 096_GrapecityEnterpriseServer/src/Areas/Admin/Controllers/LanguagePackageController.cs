/*
 * Serves the admin HTTP API for listing, uploading, committing, downloading and deleting custom
 * and official language packages, and for reading a custom package's translated entries. Uploading
 * takes two calls: UploadAsync buffers the zip body, reads and validates its manifest, and
 * registers a context with the upload service; the client then passes the returned session id to
 * CommitAsync, which checks the display name and stores the package from the buffered archive
 * bytes. Most custom-package endpoints first check the license's extended features and return
 * error code 100700 without it. Failures are reported as JSON objects with success false and an
 * error code rather than as HTTP error statuses, apart from the 404 results of the locale
 * endpoint. The official-package endpoints open their own storage session as Users.LocalAdmin
 * instead of using the injected one.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Services.LanguagePackageService;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator;
using Belrovan.Server.License;
using Belrovan.Server.Controllers;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Extension;

namespace Grapecity.Enterprise.Server.Areas.Admin.Controllers
{
    /// <summary>
    /// Extension that wipes a MemoryStream's contents and leaves it empty and rewound.
    /// </summary>
    internal static class MemoryStreamExtension
    { 
        public static void Clear(this MemoryStream source)
        {
            try
            {
                // GetBuffer throws UnauthorizedAccessException for a stream built over a caller's
                // array without a publicly visible buffer; the zeroing is then skipped but the
                // position and length are still reset below.
                var bytes = source.GetBuffer();
                Array.Clear(bytes, 0, bytes.Length);
            }
            catch (UnauthorizedAccessException)
            {

            }

            // A disposed MemoryStream reports CanRead and CanWrite as false, so both resets are
            // skipped for it instead of throwing ObjectDisposedException.
            if (source.CanRead)
            {
                source.Position = 0;
            }

            if (source.CanWrite)
            {
                source.SetLength(0);
            }
        }
    }

    /// <summary>
    /// One flat response shape for both package kinds; IsOfficial tells the client which
    /// constructor produced it.
    /// </summary>
    public class LanguagePackageViewModel
    {
        public string Id { get; set; }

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

        public string ProductVersion { get; set; }

        public bool IsOfficial { get; set; }

        public DateTime UploadTime { get; set; }

        public string UploadBy { get; set; }


        public LanguagePackageViewModel()
        {
        }

        /// <summary>
        /// Upload time and uploader come from the envelope's own metadata, while the other fields
        /// come from the stored package value.
        /// </summary>
        public LanguagePackageViewModel(Envelope<CustomLanguagePackage> packageEnv)
        {
            this.Id = packageEnv.Id;
            this.LanguageCode = packageEnv.Value.LanguageCode;
            this.Name = packageEnv.Value.Name;
            this.DisplayName = packageEnv.Value.DisplayName;
            this.Author = packageEnv.Value.Author;
            this.PublishTime = packageEnv.Value.PublishTime;
            this.CreatedTime = packageEnv.Value.CreatedTime;
            this.CreatedBy = packageEnv.Value.CreatedBy;
            this.ModifiedTime = packageEnv.Value.ModifiedTime;
            this.ModifiedBy = packageEnv.Value.ModifiedBy;
            this.Version = packageEnv.Value.Version;
            this.ProductVersion = packageEnv.Value.CyravexVersion;
            this.UploadTime = packageEnv.Created;
            this.UploadBy = packageEnv.CreatedBy;
            this.IsOfficial = false;
        }

        /// <summary>
        /// Official packages have no separate display name, so Name fills both fields; Version and
        /// UploadBy stay null.
        /// </summary>
        public LanguagePackageViewModel(Envelope<OfficialLanguagePackage> packageEnv)
        {
            this.Id = packageEnv.Id;
            this.LanguageCode = packageEnv.Value.LanguageCode;
            this.Name = packageEnv.Value.Name;
            this.DisplayName = packageEnv.Value.Name;
            this.Author = packageEnv.Value.Author;
            this.PublishTime = packageEnv.Value.PublishTime;
            this.CreatedTime = packageEnv.Value.CreatedTime;
            this.CreatedBy = packageEnv.Value.CreatedBy;
            this.ModifiedTime = packageEnv.Value.ModifiedTime;
            this.ModifiedBy = packageEnv.Value.ModifiedBy;
            this.ProductVersion = packageEnv.Value.CyravexVersion;
            this.UploadTime = packageEnv.Created;
            this.IsOfficial = true;
        }
    }

    [Area("Admin")]
    [Route("admin/api/CustomLanguagePackage")]
    public class LanguagePackageController : BaseController<LanguagePackageController>
    {
        public LanguagePackageController(IConfiguration config) : base(config)
        {
        }

        /// <summary>
        /// Json gives a 200 response, so clients must read the success flag and the error's code,
        /// message and context to detect failure.
        /// </summary>
        private JsonResult ErrorResult( int code,string message="",object context =null)
        {
            return Json(new { success = false, error = new { code, message, context } });
        }

        /// <summary>
        /// True only when the license's extended features include the CustomLanguagepackage flag.
        /// </summary>
        private bool HasCustomLanguageFeature(Microsoft.AspNetCore.Http.HttpContext httpContext)
        {
            var feature =  LicenseHelper.GetExtendedFeatures(httpContext);
            return feature.HasFlag(ExtendedFeature.CustomLanguagepackage);
        }

        /// <summary>
        /// 获取平台下全部已上传的国际化语言包
        /// </summary>
        [HttpGet, AllowAnonymous]
        [ProducesResponseType(typeof(IEnumerable<LanguagePackageViewModel>), 200)]
        public async Task<IActionResult> GetAllPackages([FromServices] ICustomLanguagePackageService customLanguagePackageService)
        {
            // The endpoint allows anonymous callers but is still gated by the license feature.
            if (!HasCustomLanguageFeature(HttpContext))
            {
                return ErrorResult(100700, "The feature of custom languaga package is not including by the current license");
            }

            var packages = await customLanguagePackageService.GetAllAsync();
            // Select is lazy, so the view models are built while the JSON result is serialized.
            var viewModels = packages.Select(x =>
                 {
                     return new LanguagePackageViewModel(x);
                 });

            return Json(viewModels);
        }

        /// <summary>
        /// 删除指定的语言包
        /// </summary>
        [HttpDelete]
        [Authorize("OrgAdmin")]
        [Route("{packageId}")]
        public async Task<IActionResult> DeletePackage(
            string packageId,
            [FromServices] ICustomLanguagePackageService customLanguagePackageService,
            [FromServices] ICustomLanguagePackageContentService customLanguagePackageContentService)
        {
            if (string.IsNullOrEmpty(packageId))
            {
                return ErrorResult(100001, "package id is empty");
            }
            if (!HasCustomLanguageFeature(HttpContext))
            {
                return ErrorResult(100700, "The feature of custom languaga package is not including by the current license");
            }
            try
            {
                // The package record is removed first, and the returned envelope's Id is then used
                // to delete its stored locale content.
                var packageEnv =  await customLanguagePackageService.RemoveAsync(packageId);
                await customLanguagePackageContentService.DeletePackageLocaleAsync(packageEnv.Id);
                return Ok(new { success = true ,id= packageEnv.Id});
            }
            catch (EntityNotFoundException)
            {
                // Listed before the general catch so a missing package gets its own code, with the
                // requested id as context.
                return ErrorResult(100002, "package not found", new { id = packageId });
            }
            catch (Exception ex)
            {
                return ErrorResult(100101, ex.Message);
            }
        }

        /// <summary>
        /// 上传语言包
        /// </summary>
        [HttpPost]
        [Authorize("OrgAdmin")]
        [Route("upload")]
        public async Task<IActionResult> UploadAsync(
            [FromServices]IStorageSession session,
            [FromServices] IUploadLanguagePackageService uploadLanguagePackageService,
            [FromServices] IOfficialLanguagePackageManagementService languagePackageManagementService,
            [FromServices] ISupportLanguageService supportLanguageService)
        {
            if (!HasCustomLanguageFeature(HttpContext))
            {
                return ErrorResult(100700, "The feature of custom languaga package is not including by the current license");
            }

            // A request without a Content-Length header counts as 0 and is rejected here along
            // with an empty body.
            var contentLength =  HttpContext.Request.ContentLength ?? 0;
            if (contentLength <= 0)
            {
                return ErrorResult(100003, "Content is empty");
            }
            try
            {
                // The body is buffered so the same bytes can be read as a zip for validation and
                // then rewound and handed to the upload service.
                var requestBody = new MemoryStream();
                await Request.Body.CopyToAsync(requestBody);
                // Without rewinding after the copy, the archive would start reading at the end of
                // the buffered data.
                requestBody.Position = 0;

                // leaveOpen keeps requestBody usable after the archive is disposed, since the same
                // stream is passed to CreateContext.
                using (var archive = new ZipArchive(requestBody, ZipArchiveMode.Read, leaveOpen:true))
                {
                    // Matches the first entry whose full path contains the name anywhere, so
                    // "pack/manifest.txt" is accepted as well as a root-level file.
                    var entry = archive.Entries.FirstOrDefault(e =>
                    {
                        return e.FullName.Contains("manifest.txt");
                    });

                    if (entry == null)
                    {
                        return ErrorResult(100200, "The manifest file is not found");
                    }

                    using (Stream manifestStream = entry.Open())
                    {
                        // The manifest may contain comments and trailing commas.
                        var options = new JsonSerializerOptions()
                        {
                            AllowTrailingCommas = true,
                            ReadCommentHandling = JsonCommentHandling.Skip
                        };

                        // A manifest containing only the JSON literal null yields null and is
                        // handled below; malformed JSON throws and ends in the general 100101
                        // error.
                        var manifest = await JsonSerializer.DeserializeAsync<PackageManifest>(manifestStream, options);
                        if (manifest == null)
                        {
                            return ErrorResult(100202, "The manifest file cannot be deserialized to JSON");
                        }

                        var packageInstance = new LanguagePackageInstance(manifest,archive);

                        // The validator checks the manifest and archive against official packages,
                        // configuration, storage and the supported languages, and its error code,
                        // message and context are returned unchanged.
                        var manifestValidator = new ManifestValidator(languagePackageManagementService,_config,session, supportLanguageService);

                        var validatorResult = await manifestValidator.ValidateAsync(packageInstance);
                        if (!validatorResult.Success)
                        {
                            return ErrorResult(validatorResult.Error.ErrorCode,validatorResult.Error.Message, validatorResult.Error.Context);
                        }

                        // Rewound again because the archive has read the stream; the client must
                        // pass the returned sessionId to CommitAsync.
                        requestBody.Position = 0;
                        var context = uploadLanguagePackageService.CreateContext(manifest, requestBody);
                        uploadLanguagePackageService.Add(context);
                        // Validation warnings are returned even on success.
                        return Json(new { success = true, sessionId = context.SessionId, warnings = validatorResult.Warnings });
                    }
                }
            }
            catch (Exception ex)
            {
                return ErrorResult( 100101, ex.Message);
            }
        }

        /// <summary>
        /// 提交语言包
        /// </summary>
        [HttpPost]
        [Authorize("OrgAdmin")]
        [Route("commit/{displayName}/{sessionId}")]
        public async Task<IActionResult> CommitAsync(
            [FromRoute]string displayName,
            [FromRoute]string sessionId,
            [FromServices] IStorageSession session,
            [FromServices]ICustomLanguagePackageService customLanguagePackageService,
            [FromServices]IUploadLanguagePackageService uploadedLanguagePackageService,
            [FromServices] ISupportLanguageService supportLanguageService)
        {
            if (!HasCustomLanguageFeature(HttpContext))
            {
                return ErrorResult(100700, "The feature of custom languaga package is not including by the current license");
            }

            if (string.IsNullOrEmpty(displayName))
            {
                return ErrorResult(100102, "displayName is empty");
            }
            // The emptiness check runs on the raw route value and every later check uses the
            // trimmed name, so " French " is compared as "French".
            displayName = displayName.Trim();
            // string.Equals is ordinal and case-sensitive here, so only an exact reserved name is
            // refused.
            if (supportLanguageService.ReservedLanguageNames.Any(ln => string.Equals(ln,displayName)))
            {
                return ErrorResult(100209, "displayName is reserved", new { displayName });
            }

            if (string.IsNullOrEmpty(sessionId))
            {
                return ErrorResult(100103, "sessionId is empty");
            }

            // A context registered as null is treated the same as a missing session.
            if (!uploadedLanguagePackageService.TryGetContext(sessionId, out var context)
                || context == null)
            {
                return ErrorResult(100104, $"Session <{sessionId}> context doesn't find", new { sessionId});
            }

            // The name must not match any custom package's DisplayName or any official package's
            // Name; the two clashes give different codes, 100203 and 100211.
            var customPackageExisted = session.Query<CustomLanguagePackage>().FirstOrDefault(l => l.Value.DisplayName == displayName);
            if(customPackageExisted != null)
            {
                return ErrorResult(100203, "displayName is duplicate", new { displayName });
            }
            var officialPackage = session.Query<OfficialLanguagePackage>().FirstOrDefault(l => l.Value.Name == displayName);
            if(officialPackage != null)
            {
                return ErrorResult(100211, "displayName is invalid", new { displayName });
            }

            try
            {
                var customPack = context.Manifest.ToCustomLanguagePack(displayName);
                // The archive is read from the bytes kept in the upload context, not from a new
                // request body.
                using (MemoryStream ms = new MemoryStream(context.ArchiveBytes))
                {
                    var packageId = await customLanguagePackageService.AddAsync(customPack, ms);
                    // Early returns before the try leave the context in place so the client can
                    // retry with another name; once storing is attempted, the context is removed
                    // whether it succeeds or fails.
                    uploadedLanguagePackageService.Remove(context);
                    return Json(new { success = true, id = packageId});
                }
            }
            catch (Exception ex)
            {
                uploadedLanguagePackageService.Remove(context);
                return ErrorResult(100101, ex.Message);
            }
        }

        /// <summary>
        /// 获取语言包的翻译内容
        /// </summary>
        [HttpGet]
        [Authorize]
        [Route("/language-resources/{languageCode}/{targetKey}")]
        [ProducesResponseType(typeof(IEnumerable<LocalData>), 200)]
        public async Task<IActionResult> GetLanguagePackageLocaleDataAsync(
            [FromRoute] string languageCode,
            [FromRoute] string targetKey,
            [FromServices] ICustomLanguagePackageContentService customLanguagePackageContentService,
            [FromServices] ISupportLanguageService supportLanguageService)
        {
            if (!HasCustomLanguageFeature(HttpContext))
            {
                return ErrorResult(100700, "The feature of custom languaga package is not including by the current license");
            }

            if (string.IsNullOrEmpty(languageCode))
                return ErrorResult(100005, "empty prameter", new {  languageCode });

            if (string.IsNullOrEmpty(targetKey))
                return ErrorResult(100005, "empty prameter", new { targetKey });

            // Lower-cased name of the current culture, for example "zh-CN" becomes "zh-cn", used
            // when the route's language code is not a supported language.
            var processedLanguageCode = global::System.Globalization.CultureInfo.CurrentCulture.Name.ToLowerInvariant();

            // The route code takes precedence; a built-in language from either lookup, or no match
            // for both, ends in 404.
            if (supportLanguageService.TryGetValue(languageCode, out var languageDTO))
            {
                if (languageDTO.IsBuiltin)
                {
                    return NotFound(); // 内置语言包没有键值对数据
                }
            }
            else if(supportLanguageService.TryGetValue(processedLanguageCode, out languageDTO))
            {
                if (languageDTO.IsBuiltin)
                {
                    return NotFound(); // 内置语言包没有键值对数据
                }
            }
            else
            {
                return NotFound();
            }

            try
            {
                // Queries with the matched language's own code, which after a fallback comes from
                // the current culture rather than from the route.
                var list = await customLanguagePackageContentService.GetLocaleDataByLanguageCodeAsync(languageDTO.LanguageCode, targetKey);
                return Json(list);
            }
            catch(Exception ex)
            {
                return ErrorResult( 100101, ex.Message);
            }
        }

        /// <summary>
        /// 获取可以上传的国际化语言包
        /// </summary>
        [HttpGet("/api/officialLanguagePackage")]
        [Authorize("OrgAdmin")]
        [ProducesResponseType(typeof(IEnumerable<LanguagePackageViewModel>), 200)]
        public async Task<IActionResult> GetAllOfficialLngPackagesAsync([FromServices] IStorageSessionFactory sessionFactory)
        {
            // Opened as the local admin whatever the caller is; the list is fully read before the
            // session is disposed.
            var session = sessionFactory.OpenSession(Users.LocalAdmin);
            using (session)
            {
                // ToListAsync loads every official package into memory, so the lazy Select below
                // runs after the session is gone without touching storage.
                var packages = await session.AsAsync<Envelope<OfficialLanguagePackage>>(session.Query<OfficialLanguagePackage>()).ToListAsync();

                var viewModels = packages.Select(x =>
                {
                    return new LanguagePackageViewModel(x);
                });

                return Json(viewModels);
            }
        }

        /// <summary>
        /// 删除已上传的语言包
        /// </summary>
        [HttpDelete("/api/officialLanguagePackage/{packageId}")]
        [Authorize("OrgAdmin")]

        public async Task<IActionResult> DeleteOfficialLngPackagesAsync([FromRoute] string packageId, [FromServices] IStorageSessionFactory sessionFactory)
        {
            if (string.IsNullOrEmpty(packageId))
            {
                return ErrorResult(100001, "package id is empty");
            }
            try
            {
                using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // The delete is persisted only by ApplyChangesAsync; the returned envelope
                    // supplies the id in the response.
                    var officialpackages = await session.DeleteAsync<OfficialLanguagePackage>(packageId);
                    await session.ApplyChangesAsync();
                    return Ok(new { success = true, id = officialpackages.Id });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and then fall through to a 100101 result with an empty
                // message.
                Logger.Error(ex, "Failed to delete official language package with id \"{packageId}\". Message: {exceptionMessage}", packageId, ex.Message);
            }
            return ErrorResult(100101);
        }

        /// <summary>
        /// 用于导出查看语言包内容
        /// </summary>
        [HttpGet]
        [Authorize("OrgAdmin")]
        [Route("/api/languagePackages/{packageId}/download")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<IActionResult> DownloadAsync(
            [FromRoute] string packageId,
            [FromServices] IStorageSession session,
            [FromServices] ICustomLanguagePackageService customLanguagePackageService)
        {
            if (string.IsNullOrEmpty(packageId))
            {
                return ErrorResult(100001, "pacakge id is empty");
            }

            // The same id is looked up as both a custom and an official package; a custom match
            // takes precedence.
            var customPackageEnv = await customLanguagePackageService.GetByIdAsync(packageId);
            var officialPackageEnv = await session.FetchAsync<OfficialLanguagePackage>(packageId);

            if (customPackageEnv == null && officialPackageEnv == null)
            {
                return ErrorResult(100002, $"pacakge with id \"{packageId}\" is not found.");
            }

            try
            {
                MemoryStream ms = new MemoryStream();
                if (customPackageEnv != null)
                {
                    // The license check applies only when the id belongs to a custom package, so
                    // official packages can be downloaded without the feature.
                    if (!HasCustomLanguageFeature(HttpContext))
                    {
                        return ErrorResult(100700, "The feature of custom languaga package is not including by the current license");
                    }
                    using (var attachmentStream = await session.GetAttachmentContentByIdAsync<CustomLanguagePackage>(customPackageEnv.AttachmentId))
                    {
                        await attachmentStream.CopyToAsync(ms);
                    }
                }
                else
                {
                    using (var attachmentStream = await session.GetAttachmentContentByIdAsync<OfficialLanguagePackage>(officialPackageEnv.AttachmentId))
                    {
                        await attachmentStream.CopyToAsync(ms);
                    }
                }
                // The stream is not wrapped in using because the result writes it after this
                // method returns; RegisterForDispose disposes it when the response finishes.
                Response.RegisterForDispose(ms);
                // Rewound after the copy, otherwise the response would send no bytes.
                ms.Position = 0;
                // Sent as a generic binary stream with no file name attached.
                FileStreamResult result = new FileStreamResult(ms, "application/octet-stream");
                return result;
            }
            catch (Exception ex)
            {
                // Any failure while fetching or copying the attachment is logged with its message
                // and reported as code 100004.
                Logger.Error(ex, "Failed to download language package.\n\tMessage:{exceptionMessage}", ex.Message);
                return ErrorResult(100004, "download error when getting attchment");
            }
        }
    }
}
