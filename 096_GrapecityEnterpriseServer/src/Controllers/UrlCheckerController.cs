/*
 * Answers GET /api/urlchecker with the string "valid" or "invalid", telling a portal front end
 * whether a requested client-side path exists and whether the current user may see it. The entry
 * method normalizes the path and passes root, /api and /lib paths straight through. It then routes
 * by portal name and product edition to a checker that tries a series of regexes in order. Named
 * groups from the first match (category, document type, document id, content) go to shared path
 * checkers, which look up tags and documents through the injected storage session and gate access
 * by user roles. Any exception along the way becomes "invalid".
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server.Controllers
{
    /// <summary>
    /// Only authenticated callers reach the checker, so User carries the roles tested by
    /// HasAnyRequiredRole.
    /// </summary>
    [Authorize]
    public class UrlCheckerController : BaseController<UrlCheckerController>
    {
        /// <summary>
        /// The two strings the checker returns as the response body.
        /// </summary>
        public static class CheckerResult
        {
            public const string Invalid = "invalid";
            public const string Valid = "valid";
        }

        /// <summary>
        /// Storage session used for every tag and document lookup; its CurrentUser identifies whose
        /// favorites tag is searched.
        /// </summary>
        private readonly IStorageSession _storageSession;
        private readonly IConfiguration _configuration;

        public UrlCheckerController([FromServices]IStorageSession storageSession, [FromServices]IConfiguration configuration)
        {
            _storageSession = storageSession;
            _configuration = configuration;
        }

        /// <summary>
        /// 判断请求的 url 是否为一个有效的 url
        /// </summary>
        [HttpGet("/api/urlchecker")]
        public string UrlChecker([FromQuery]string portal, [FromQuery]string path)
        {
            // Any exception, including a failed storage query, is swallowed by the catch below and
            // reported as invalid rather than as a server error.
            try
            {
                // A missing path is treated as empty, which the root check below then accepts.
                if (path == null)
                {
                    path = string.Empty;
                }
                // 当前路径是根门户路径 /Integration 全局默认路径的，需要截取下
                if (path.ToLower().StartsWith("/integration"))
                {
                    // 12 is the length of "/integration", so "/Integration/Favorites" becomes
                    // "/Favorites"; the prefix test is case-insensitive through ToLower.
                    path = path.Substring(12);
                }
                // 当请求的 url 由 1.api 除外/lib 由总航应用发出，需均判为有效
                if (string.IsNullOrEmpty(path) || path == "/" || path.StartsWith("/api") || path.StartsWith("/lib"))
                {
                    return CheckerResult.Valid;
                }
                // Only the exact value EN selects the English document-portal rules; any other or
                // missing setting falls to the CN rules.
                var isEnEdition = _configuration["ProductEdition"] == "EN";
                switch (portal)
                {
                    case "document-portal":
                        if (isEnEdition)
                        {
                            return EnDocumentPortalPathChecker(path);
                        }
                        return CnDocumentPortalPathChecker(path);
                    case "resource-portal":
                        // The resource portal uses one checker whatever the edition.
                        return EnResourcePortalPathChecker(path);
                    // Unknown or null portal names are invalid.
                    default:
                        return CheckerResult.Invalid;
                }
            }
            catch
            {
                return CheckerResult.Invalid;
            }
        }

        /// <summary>
        /// Tries each route pattern in turn and lets the first match decide; a path matching none
        /// is invalid. Unlike the EN checker, it accepts /Home and the /DocumentTypes routes.
        /// </summary>
        private string CnDocumentPortalPathChecker(string path)
        {
            // /Create, /Home
            if (CNHomeAndCreateCheck.IsMatch(path))
            {
                return CheckerResult.Valid;
            }
            var favoritesMatches = FavoritesCheck.Matches(path);
            if (favoritesMatches.Count > 0 && favoritesMatches.First().Success)
            {
                // /Favorites/Id
                // /Favorites/Id/Info
                // /Favorites/Id/Preview
                return CheckFavoritesPath(favoritesMatches);
            }
            var categoriesMatches = PortalCategoriesCheck.Matches(path);
            if (categoriesMatches.Count > 0 && categoriesMatches.First().Success)
            {
                // /Categories/CategoryID/Documents/DocumentId
                // /Categories/CategoryID/Documents/DocumentId/Info
                // /Categories/CategoryID/Documents/DocumentId/Preview
                return CheckCategoryPath(categoriesMatches);
            }
            var docTypesMatches = PortalDocumentTypesCheck.Matches(path);
            if (docTypesMatches.Count > 0 && docTypesMatches.First().Success)
            {
                // /DocumentTypes/DocumentType/Documents/DocumentId
                // /DocumentTypes/DocumentType/Documents/DocumentId/Info
                // /DocumentTypes/DocumentType/Documents/DocumentId/Preview
                if (!HasAnyRequiredRole("view-resource-portal"))
                {
                    return CheckerResult.Invalid;
                }
                return CheckDocumentTypePath(docTypesMatches);
            }
            return CheckerResult.Invalid;
        }

        /// <summary>
        /// Uses the same first-match order as the CN checker but has only the create, favorites and
        /// categories routes, so /Home and /DocumentTypes paths are invalid here.
        /// </summary>
        private string EnDocumentPortalPathChecker(string path)
        {
            // /Create
            if (ENPortalCreateCheck.IsMatch(path))
            {
                return CheckerResult.Valid;
            }
            // /Favorites/Id
            // /Favorites/Id/Info
            // /Favorites/Id/Preview
            var favoritesMatches = FavoritesCheck.Matches(path);
            if (favoritesMatches.Count > 0 && favoritesMatches.First().Success)
            {
                return CheckFavoritesPath(favoritesMatches);
            }
            // /Categories/CategoryID
            // /Categories/CategoryID/Documents/DocumentId
            // /Categories/CategoryID/Documents/DocumentId/Info
            // /Categories/CategoryID/Documents/DocumentId/Preview
            var categoriesMatches = PortalCategoriesCheck.Matches(path);
            if (categoriesMatches.Count > 0 && categoriesMatches.First().Success)
            {
                return CheckCategoryPath(categoriesMatches);
            }
            return CheckerResult.Invalid;
        }

        private string EnResourcePortalPathChecker(string path)
        {
            // Every resource-portal route, including the generic /resource fallback, requires
            // view-resource-portal, so the role is tested before any pattern.
            if (!HasAnyRequiredRole("view-resource-portal"))
            {
                return CheckerResult.Invalid;
            }
            //  DocumentTypes/DocumentType/Documents/DocumentId
            //  DocumentTypes/DocumentType/Documents/DocumentId/Info
            //  DocumentTypes/DocumentType/Documents/DocumentId/Preview
            var resDocTypesMatches = ResourcePortalDocumentTypesCheck.Matches(path);
            if (resDocTypesMatches.Count > 0 && resDocTypesMatches.First().Success)
            {
                return CheckDocumentTypePath(resDocTypesMatches);
            }
            //  Categories/CategoryID
            //  Categories/CategoryID/Documents/DocumentId
            //  Categories/CategoryID/Documents/DocumentId/Info
            //  Categories/CategoryID/Documents/DocumentId/Preview
            var categoriesMatches = ResourcePortalCategoriesCheck.Matches(path);
            if (categoriesMatches.Count > 0 && categoriesMatches.First().Success)
            {
                return CheckCategoryPath(categoriesMatches);
            }
            //  Create 
            if (ENResourcePortalCreateAndUploadCheck.IsMatch(path))
            {
                // This check sits before the generic /resource rule below, which would otherwise
                // accept /resource/create without any creation role.
                if (!HasAnyRequiredRole("create-semantic-model", "create-data-source", "create-dataset",
                    "create-dashboard", "create-report"))
                {
                    return CheckerResult.Invalid;
                }
                return CheckerResult.Valid;
            }
            //  Resource
            if (Regex.IsMatch(path, "(?i)^/resource/?"))
            {
                // Any other path beginning with /resource is accepted without a storage lookup.
                return CheckerResult.Valid;
            }
            return CheckerResult.Invalid;
        }

        /// <summary>
        /// Null or empty content means the bare document view and is valid; otherwise the trailing
        /// segment must equal info or preview under an ordinal, case-sensitive comparison.
        /// </summary>
        private string CheckEnContent(string documentId, string content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                if (content != "info" && content != "preview")
                {
                    return CheckerResult.Invalid;
                }
            }
            return CheckerResult.Valid;
        }

        /// <summary>
        /// Pulls documentId and content from the first match; groups that did not participate yield
        /// null. A document id must name a document that passes FindDocument's role gate and is
        /// linked to the current user's personal favorites tag; after that, the content segment
        /// decides.
        /// </summary>
        private string CheckFavoritesPath(MatchCollection favoritesMatches)
        {
            var matchGroups = favoritesMatches.First().Groups.Cast<Group>();
            var favDocId = matchGroups.FirstOrDefault(g => g.Success && g.Name == "documentId")?.Value;
            var content = matchGroups.FirstOrDefault(g => g.Success && g.Name == "content")?.Value;

            // DocumentId loaded by react, and always has content, we need to check the content value at this situation
            if (!string.IsNullOrEmpty(favDocId))
            {
                // execute fav document check
                var doc = FindDocument(favDocId);
                if (doc == null)
                {
                    return CheckerResult.Invalid;
                }
                // To get favotires tag and check fav document tag
                var favTag = _storageSession.Query<Tag>().FirstOrDefault(t =>
                     t.Value.IsFavorites && t.Value.IsPersonal && t.CreatedBy == _storageSession.CurrentUser.Key);
                var favDocTag = _storageSession.Query<DocumentTag>().FirstOrDefault(dt =>
                     dt.Value.TagId == favTag.Id && dt.Value.DocumentId == favDocId);
                if (favDocTag == null)
                {
                    return CheckerResult.Invalid;
                }

                return CheckEnContent(favDocId, content);
            }
            // /Favorites Only Favorites Home Path
            return CheckerResult.Valid;
        }

        /// <summary>
        /// Checks the category tag first when an id is present, then the document within it, so
        /// /categories/5/documents with no document id is valid once tag 5 exists.
        /// </summary>
        private string CheckCategoryPath(MatchCollection categoryMatches)
        {
            var matchGroups = categoryMatches.First().Groups.Cast<Group>();
            var categoryId = matchGroups.FirstOrDefault(g => g.Success && g.Name == "categoryId")?.Value;
            var documentId = matchGroups.FirstOrDefault(g => g.Success && g.Name == "documentId")?.Value;
            var content = matchGroups.FirstOrDefault(g => g.Success && g.Name == "content")?.Value;

            // categories 路径  列表页
            if (!string.IsNullOrEmpty(categoryId))
            {
                var category = FindCategory(categoryId);
                if (category == null)
                {
                    return CheckerResult.Invalid;
                }
            }
            // 文档浏览器路径
            if (!string.IsNullOrEmpty(documentId))
            {
                // Passing categoryId makes FindDocument also query the DocumentTag link between
                // the category and the document.
                var doc = FindDocument(documentId, categoryId);
                if (doc == null)
                {
                    return CheckerResult.Invalid;
                }
                return CheckEnContent(documentId, content);
            }
            return CheckerResult.Valid;
        }

        /// <summary>
        /// The documentType segment must be a key of DocTypesDic, and its mapped storage types then
        /// restrict which document the id may name; for example, reporting:report only finds rdl or
        /// rdlx documents.
        /// </summary>
        private string CheckDocumentTypePath(MatchCollection documentTypesMatchs)
        {
            var matchGroups = documentTypesMatchs.First().Groups.Cast<Group>();
            var documentType = matchGroups.FirstOrDefault(g => g.Success && g.Name == "documentType")?.Value;
            var documentId = matchGroups.FirstOrDefault(g => g.Success && g.Name == "documentId")?.Value;
            var content = matchGroups.FirstOrDefault(g => g.Success && g.Name == "content")?.Value;

            // check if map to types
            if (!DocTypesDic.TryGetValue(documentType, out string[] docTypes))
            {
                return CheckerResult.Invalid;
            }
            // check if map exist item
            if (!string.IsNullOrEmpty(documentId))
            {
                var doc = FindDocument(documentId, null, docTypes);
                if (doc == null)
                {
                    return CheckerResult.Invalid;
                }
                return CheckEnContent(documentId, content);
            }
            // /DocumentTypes/DocumentType  Map TypeList
            return CheckerResult.Valid;
        }

        /// <summary>
        /// Maps the URL's document-type segment to the stored DocumentType values it covers; keys
        /// use the default case-sensitive comparer, so reporting:Report finds nothing.
        /// </summary>
        private readonly static Dictionary<string, string[]> DocTypesDic = new Dictionary<string, string[]>()
        {
            {"reporting:report", new[] { "rdl", "rdlx" } },
            {"reporting:template", new[] { "rdlx-template" } },
            {"reporting:masterReport", new[] { "rdlx-master" } },
            {"smdsc", new[] { "smdsc" } },
            {"dsc", new[] { "dsc" } },
            {"dataset", new[] { "dataset" } },
            {"dbd", new[] { "dbd" } },
            {"image", new []{ "image/jpeg" ,"image/bmp","image/gif", "image/png"}  },
            {"theme", new[] { "theme" } },
            {"floorPlan", new[] { "floorPlan" } },
            {"font", new[]{ "font/ttf", "font/otf", "font/woff", "font/woff2", "font/svg", "font/eot", "font/webfont"}  },
            {"wbp", new[] { "wbp" } },
            {"ipf", new[] { "ipf" } }
        };

        /// <summary>
        /// Both "create" and "home" are matched only at the start of the path.
        /// </summary>
        private readonly static Regex CNHomeAndCreateCheck = new Regex("(?i)^/(?:create|home)/?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly static Regex ENPortalCreateCheck = new Regex("(?i)^/create/?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// documentId and content are optional, so /favorites alone yields an empty id (the
        /// favorites home). /favorites/7/info gives id 7 and content info, and because content is
        /// .* a longer tail like info/x is kept whole and later rejected.
        /// </summary>
        private readonly static Regex FavoritesCheck = new Regex("(?i)^/favorites/?(?<documentId>[^/]*)?/?(?<content>.*)?/?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// Requires a /documents segment after the category id; /categories/5/documents/9/preview
        /// yields categoryId 5, documentId 9 and content preview.
        /// </summary>
        private readonly static Regex PortalCategoriesCheck = new Regex("(?i)^/categories/(?<categoryId>[^/]*)/documents/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// Same shape as the categories pattern, with the document-type key in place of the
        /// category id.
        /// </summary>
        private readonly static Regex PortalDocumentTypesCheck = new Regex("(?i)^/documenttypes/(?<documentType>[^/]*)/documents/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?/?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// "upload" matches anywhere in the path because the start anchor binds only to the first
        /// branch.
        /// </summary>
        private readonly static Regex ENResourcePortalCreateAndUploadCheck = new Regex("(?i)^/resource/create|upload/?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// Resource-portal variants of the category and document-type patterns, differing only by
        /// the leading /resource.
        /// </summary>
        private readonly static Regex ResourcePortalCategoriesCheck = new Regex("(?i)^/resource/categories/(?<categoryId>[^/]*)/documents/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly static Regex ResourcePortalDocumentTypesCheck = new Regex("(?i)^/resource/documenttypes/(?<documentType>[^/]*)/documents/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?/?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Categories are stored as Tag records and are looked up by Id alone.
        /// </summary>
        private Envelope<Tag> FindCategory(string categoryId)
        {
            return _storageSession.Query<Tag>().FirstOrDefault(t => t.Id == categoryId);
        }
        /// <summary>
        /// Returns the document only if it exists, has one of dbDocTypes when given, and the user
        /// holds the viewing role for its type: view-report for rdl, rdlx and rdlx-template,
        /// view-dashboard for dbd. A null result tells callers to answer invalid.
        /// </summary>
        private Envelope<Document> FindDocument(string documentId, string categoryId = null, string[] dbDocTypes = null)
        {
            var doc = _storageSession.Query<Document>().FirstOrDefault(d => d.Id == documentId
                && (dbDocTypes == null || dbDocTypes.Contains(d.Value.DocumentType))
            );

            if (!string.IsNullOrEmpty(categoryId))
            {
                var docTag = _storageSession.Query<DocumentTag>().Where(dt => dt.Value.TagId == categoryId && dt.Value.DocumentId == documentId);
                if (docTag == null)
                {
                    return null;
                }
            }
            if (doc != null)
            {
                if (new string[] { "rdl", "rdlx", "rdlx-template" }.Contains(doc.Value.DocumentType) && !HasAnyRequiredRole("view-report"))
                {
                    return null;
                }
                if (doc.Value.DocumentType == "dbd" && !HasAnyRequiredRole("view-dashboard"))
                {
                    return null;
                }
            }
            return doc;
        }

        /// <summary>
        /// Turns the effective operations on the document into a string with ToStringValue and
        /// grants write access when that string contains All, Update or Modify as a substring.
        /// </summary>
        private bool HasDocWritePermission(string documentId)
        {
            var ops = _storageSession.GetEffectiveOperations<Document>(documentId).ToStringValue();
            return new string[] { "All", "Update", "Modify" }.Any(p =>
                 ops.Contains(p)
            );
        }

        /// <summary>
        /// True when the user is in at least one listed role; with no roles passed it is false.
        /// </summary>
        private bool HasAnyRequiredRole(params string[] requiredRoles)
        {
            return requiredRoles.Any(r => User.IsInRole(r));
        }
    }
}
