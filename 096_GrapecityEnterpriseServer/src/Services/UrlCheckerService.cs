/*
 * Decides whether a portal route may be opened by the current user and returns the string "valid"
 * or "invalid". CheckUrl normalizes the path and lets a few prefixes through. It then picks one of
 * three path checkers from the portal name and the ProductEdition setting. Each checker tries its
 * static regexes in a fixed order, and the first one that matches passes its MatchCollection to a
 * Check*Path method. That method reads the named groups and queries the storage session to confirm
 * that the category, document, draft, request or soft-deleted item exists and that the user's
 * roles allow it. Any exception anywhere in this chain becomes "invalid".
 */
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Holds only the injected storage session and configuration, so each result depends on the
    /// session's current user and settings at the time of the call.
    /// </summary>
    public class UrlCheckerService
    {
        /// <summary>
        /// Every checker returns one of these two strings instead of a bool, and callers compare
        /// against these constants.
        /// </summary>
        public static class CheckerResult
        {
            public const string Invalid = "invalid";
            public const string Valid = "valid";
        }

        /// <summary>
        /// Maps the documentType segment of a /documenttypes route to the stored DocumentType
        /// values it may match. CheckDocumentTypePath returns invalid for a key not listed here
        /// before running any query. The default comparer is case-sensitive, so "Reporting:report"
        /// fails even though the regex ignores case.
        /// </summary>
        private static readonly Dictionary<string, string[]> DocTypesDic = new()
        {
            ["reporting:report"] = new[] {"rdl", "rdlx"},
            ["reporting:template"] = new[] {"rdlx-template"},
            ["reporting:masterReport"] = new[] {"rdlx-master"},
            ["smdsc"] = new[] {"smdsc"},
            ["dsc"] = new[] {"dsc"},
            ["dataset"] = new[] {"dataset"},
            ["dbd"] = new[] {"dbd"},
            ["image"] = new[] {"image/jpeg", "image/bmp", "image/gif", "image/png"},
            ["theme"] = new[] {"theme"},
            ["lr"] = new[] {"lr"},
            ["floorPlan"] = new[] { "floorPlan" },
            ["font"] = new[] {
                "font/ttf",
                "font/otf",
                "font/woff",
                "font/woff2",
                "font/svg",
                "font/eot",
                "font/webfont",
            },
            ["wbp"] = new[] { "wbp" },
            ["ipf"] = new[] { "ipf" },
        };

        #region cn

        /// <summary>
        /// The anchor applies to every alternative, so this matches paths starting with "/create",
        /// "/home" or "/upload". With Multiline, "^" also matches after a newline inside the path.
        /// </summary>
        private static readonly Regex CNHomeAndCreateUploadCheck = new(
             "(?i)^/(?:create|home|upload)/?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        #endregion

        #region en

        /// <summary>
        /// Used only by the EN document portal. The pattern ends after the optional slash, so any
        /// path that starts with "/create" matches.
        /// </summary>
        private static readonly Regex ENPortalCreateCheck = new(
            "(?i)^/create/?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        #endregion

        #region portal

        /// <summary>
        /// Every part after "/favorites" is optional, so "/favorites" alone matches with an empty
        /// documentId. Content takes the rest of the path, slashes included. For
        /// "/favorites/abc/info/x" that gives documentId "abc" and content "info/x", which
        /// CheckEnContent then rejects.
        /// </summary>
        private static readonly Regex FavoritesCheck = new(
                "(?i)^/favorites/?(?<documentId>[^/]*)?/?(?<content>.*)?/?",
        RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Requires "/categories/{id}/documents". documentId and content each stop at the next
        /// slash and the pattern has no end anchor, so "/categories/c1/documents/d1/info/extra"
        /// matches with content "info".
        /// </summary>
        private static readonly Regex PortalCategoriesCheck = new(
                "(?i)^/categories/(?<categoryId>[^/]*)/documents/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Same layout keyed by document type. For example,
        /// "/documenttypes/dbd/documents/d1/preview" gives documentType "dbd", documentId "d1" and
        /// content "preview".
        /// </summary>
        private static readonly Regex PortalDocumentTypesCheck = new(
                "(?i)^/documenttypes/(?<documentType>[^/]*)/documents/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?/?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// The documentType group here holds either "documents" or a publish kind, and
        /// CheckDocumentDraftPath picks the stored type from it.
        /// </summary>
        private static readonly Regex PortalDocumentDraftCheck = new(
                "(?i)^/draft/(?<documentType>[^/]*)/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?/?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
        #endregion

        #region resource portal

        private static readonly Regex ENResourcePortalCreateAndUploadCheck = new(
            "(?i)^/resource/create|upload/?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);


        /// <summary>
        /// Resource-prefixed copy of the categories pattern. It uses the same group names, so
        /// CheckCategoryPath handles both.
        /// </summary>
        private static readonly Regex ResourcePortalCategoriesCheck = new(
                "(?i)^/resource/categories/(?<categoryId>[^/]*)/documents/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Resource-prefixed copy of the document-type pattern, read by CheckDocumentTypePath
        /// through the same group names.
        /// </summary>
        private static readonly Regex ResourcePortalDocumentTypesCheck = new(
                "(?i)^/resource/documenttypes/(?<documentType>[^/]*)/documents/?(?<documentId>[^/]*)?/?(?<content>[^/]*)?/?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Last fallback of the resource portal. Any path starting with "/resource" that no earlier
        /// pattern claimed is accepted, because the view-resource-portal role was already
        /// confirmed.
        /// </summary>
        private static readonly Regex _resourcePathRegex = new Regex("(?i)^/resource/?", RegexOptions.Compiled);

        /// <summary>
        /// The optional "/resource" prefix lets both portals share this pattern. documentId stops
        /// at the next slash.
        /// </summary>
        private static readonly Regex PortalSoftDeletedCheck = new(
        "(?i)^(/resource)?/softdeleted/?(?<documentId>[^/]*)?/?",
        RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Also shared by both portals. No group is read from it, because the route is decided by
        /// role alone.
        /// </summary>
        private static readonly Regex PortalDataMonitoringCheck = new(
        "(?i)^(/resource)?/datamonitoring/?(?<documentId>[^/]*)?/?",
        RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        #endregion

        private readonly IStorageSession _storageSession;
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Both services come from dependency injection and are kept for the lifetime of this
        /// instance.
        /// </summary>
        public UrlCheckerService([FromServices] IStorageSession storageSession,
                                 [FromServices]IConfiguration configuration)
        {
            _storageSession = storageSession;
            _configuration = configuration;
        }

        /// <summary>
        /// An unknown portal name gives invalid, and so does any exception thrown by a regex, a
        /// storage query or a role lookup.
        /// </summary>
        public string CheckUrl(string portal, string path)
        {
            try
            {
                // A null path is treated as empty, which passes as valid below.
                path ??= string.Empty;
                // Only this prefix test ignores case. path[12..] removes exactly the twelve
                // characters of "/integration", so "/integration/create" becomes "/create" and
                // "/integration" becomes "".
                if (path.ToLower().StartsWith("/integration"))
                {
                    path = path[12..];
                }

                // The "/api" and "/lib" prefixes are compared case-sensitively.
                if (string.IsNullOrEmpty(path) || path == "/" || path.StartsWith("/api") || path.StartsWith("/lib"))
                {
                    return CheckerResult.Valid;
                }
                // Any ProductEdition other than exactly "EN", including a missing key that reads
                // as null, selects the CN checker.
                var isChinaVersion = _configuration["ProductEdition"] != "EN";
                return portal switch
                {
                    "document-portal" => isChinaVersion ?
                        CnDocumentPortalPathChecker(path) : EnDocumentPortalPathChecker(path),
                    "resource-portal" => EnResourcePortalPathChecker(path),
                    _ => CheckerResult.Invalid
                };
            }
            catch
            {
                return CheckerResult.Invalid;
            }
        }

        /// <summary>
        /// CN document portal order: home/create/upload, favorites, categories, document types,
        /// drafts, soft-deleted, then data monitoring. The first pattern that matches decides the
        /// result, and a path that matches none is invalid.
        /// </summary>
        private string CnDocumentPortalPathChecker(string path)
        {
            if (CNHomeAndCreateUploadCheck.IsMatch(path))
            {
                return CheckerResult.Valid;
            }
            // Only the first match is inspected. With Multiline, later lines of a path containing
            // newlines could produce further matches, and these are ignored.
            var favoritesMatches = FavoritesCheck.Matches(path);
            if (favoritesMatches.Count > 0 && favoritesMatches.First().Success)
            {
                return CheckFavoritesPath(favoritesMatches);
            }

            var categoryMatches = PortalCategoriesCheck.Matches(path);
            if (categoryMatches.Count > 0 && categoryMatches.First().Success)
            {
                return CheckCategoryPath(categoryMatches);
            }

            var documentTypesMatchs = PortalDocumentTypesCheck.Matches(path);
            if (documentTypesMatchs.Count > 0 && documentTypesMatchs.First().Success)
            {
                // In this edition, document-type and draft routes in the document portal also
                // require the view-resource-portal role.
                if (!HasAnyRequiredRole(new string[] { "view-resource-portal" }))
                {
                    return CheckerResult.Invalid;
                }
                return CheckDocumentTypePath(documentTypesMatchs);
            }

            var documentDraftMatchs = PortalDocumentDraftCheck.Matches(path);
            if (documentDraftMatchs.Count > 0 && documentDraftMatchs.First().Success)
            {
                if (!HasAnyRequiredRole(new string[] { "view-resource-portal" }))
                {
                    return CheckerResult.Invalid;
                }
                return CheckDocumentDraftPath(documentDraftMatchs);
            }

            var softDeletedMatches = PortalSoftDeletedCheck.Matches(path);
            if (softDeletedMatches.Count > 0 && softDeletedMatches.First().Success)
            {
                return CheckSoftDeletedPath(softDeletedMatches);
            }

            var dataMonitoringMatches = PortalDataMonitoringCheck.Matches(path);
            if (dataMonitoringMatches.Count > 0 && dataMonitoringMatches.First().Success)
            {
                return CheckDataMonitoringPath(dataMonitoringMatches);
            }

            return CheckerResult.Invalid;
        }

        /// <summary>
        /// EN document portal order: create, favorites, drafts, categories, soft-deleted, then data
        /// monitoring. There is no document-type route here, so a "/documenttypes/..." path is
        /// invalid, and drafts need no extra role.
        /// </summary>
        private string EnDocumentPortalPathChecker(string path)
        {
            if (ENPortalCreateCheck.IsMatch(path))
            {
                return CheckerResult.Valid;
            }
            var favoritesMatches = FavoritesCheck.Matches(path);
            if (favoritesMatches.Count > 0 && favoritesMatches.First().Success)
            {
                return CheckFavoritesPath(favoritesMatches);
            }

            var documentDraftMatchs = PortalDocumentDraftCheck.Matches(path);
            if (documentDraftMatchs.Count > 0 && documentDraftMatchs.First().Success)
            {
                return CheckDocumentDraftPath(documentDraftMatchs);
            }

            var categoryMatches = PortalCategoriesCheck.Matches(path);
            if (categoryMatches.Count > 0 && categoryMatches.First().Success)
            {
                return CheckCategoryPath(categoryMatches);
            }

            var softDeletedMatches = PortalSoftDeletedCheck.Matches(path);
            if (softDeletedMatches.Count > 0 && softDeletedMatches.First().Success)
            {
                return CheckSoftDeletedPath(softDeletedMatches);
            }

            var dataMonitoringMatches = PortalDataMonitoringCheck.Matches(path);
            if (dataMonitoringMatches.Count > 0 && dataMonitoringMatches.First().Success)
            {
                return CheckDataMonitoringPath(dataMonitoringMatches);
            }
            return CheckerResult.Invalid;
        }

        /// <summary>
        /// The role check runs first, so every resource-portal path, including the bare "/resource"
        /// fallback, requires view-resource-portal.
        /// </summary>
        private string EnResourcePortalPathChecker(string path)
        {
            if (!HasAnyRequiredRole(new string[] { "view-resource-portal" }))
            {
                return CheckerResult.Invalid;
            }
            var documentTypesMatchs = ResourcePortalDocumentTypesCheck.Matches(path);
            if (documentTypesMatchs.Count > 0 && documentTypesMatchs.First().Success)
            {
                return CheckDocumentTypePath(documentTypesMatchs);
            }

            // Uses the unprefixed draft pattern, so only paths starting with "/draft/" reach this
            // branch.
            var documentDraftMatchs = PortalDocumentDraftCheck.Matches(path);
            if (documentDraftMatchs.Count > 0 && documentDraftMatchs.First().Success)
            {
                if (!HasAnyRequiredRole(new string[] { "view-resource-portal" }))
                {
                    return CheckerResult.Invalid;
                }
                return CheckDocumentDraftPath(documentDraftMatchs);
            }

            var resourceCategoryMatches = ResourcePortalCategoriesCheck.Matches(path);
            if (resourceCategoryMatches.Count > 0 && resourceCategoryMatches.First().Success)
            {
                return CheckCategoryPath(resourceCategoryMatches);
            }

            var softDeletedMatches = PortalSoftDeletedCheck.Matches(path);
            if (softDeletedMatches.Count > 0 && softDeletedMatches.First().Success)
            {
                return CheckSoftDeletedPath(softDeletedMatches);
            }

            var dataMonitoringMatches = PortalDataMonitoringCheck.Matches(path);
            if (dataMonitoringMatches.Count > 0 && dataMonitoringMatches.First().Success)
            {
                return CheckDataMonitoringPath(dataMonitoringMatches);
            }

            // Create and upload routes are checked after all lookup routes. They additionally need
            // at least one of the five create roles listed.
            if (ENResourcePortalCreateAndUploadCheck.IsMatch(path))
            {
                if (!HasAnyRequiredRole(new string[] { "create-semantic-model",
                "create-data-source","create-dataset","create-dashboard","create-report"}))
                {
                    return CheckerResult.Invalid;
                }
                return CheckerResult.Valid;
            }

            if (_resourcePathRegex.IsMatch(path))
            {
                return CheckerResult.Valid;
            }
            return CheckerResult.Invalid;
        }

        /// <summary>
        /// Null or empty content is accepted. Otherwise only the three listed values pass, compared
        /// case-sensitively, so "Info" is invalid.
        /// </summary>
        private string CheckEnContent(string documentId, string content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                if (content == "info" || content == "preview" || content == "batch-editor")
                {
                    return CheckerResult.Valid;
                }
                return CheckerResult.Invalid;
            }
            return CheckerResult.Valid;
        }

        /// <summary>
        /// With an id, four conditions must hold before content is checked. The document must exist
        /// and pass FindDocument's role rules. The current user must own a personal favorites tag.
        /// A DocumentTag must link that tag to the document. Without an id, the favorites list
        /// itself is valid.
        /// </summary>
        private string CheckFavoritesPath(MatchCollection favoritesMatches)
        {
            var groups = favoritesMatches.First().Groups.Cast<Group>();
            var favDocId = groups.FirstOrDefault(g => g.Success && g.Name == "documentId")?.Value;
            var content = groups.FirstOrDefault(g => g.Success && g.Name == "content")?.Value;
            if (!string.IsNullOrEmpty(favDocId))
            {
                var favDocEnvelope = FindDocument(favDocId);
                if (favDocEnvelope == null)
                {
                    return CheckerResult.Invalid;
                }
                // Takes the first tag that is both favorites and personal and was created by the
                // current user's key. If the user has no such tag, every favorites document path
                // is invalid.
                var favTag = this._storageSession.Query<Tag>().FirstOrDefault(t => t.Value.IsFavorites && t.Value.IsPersonal
                && t.CreatedBy == this._storageSession.CurrentUser.Key);
                if (favTag == null)
                {
                    return CheckerResult.Invalid;
                }
                var favTagId = favTag.Id;
                var favDocTagEnvelope = this._storageSession.Query<DocumentTag>()
                                                                .Where(dt => dt.Value.TagId == favTagId
                                                                && dt.Value.DocumentId == favDocId)
                                                                .FirstOrDefault();

                if (favDocTagEnvelope == null)
                {
                    return CheckerResult.Invalid;
                }
                return CheckEnContent(favDocId, content);
            }
            return CheckerResult.Valid;
        }

        /// <summary>
        /// An empty categoryId such as in "/categories//documents/d1" skips the category lookup.
        /// FindDocument then also skips its category-link check, leaving only existence and role
        /// rules.
        /// </summary>
        private string CheckCategoryPath(MatchCollection categoryMatches)
        {
            var groups = categoryMatches.First().Groups.Cast<Group>();
            var categoryId = groups.FirstOrDefault(g => g.Success && g.Name == "categoryId")?.Value;
            var documentId = groups.FirstOrDefault(g => g.Success && g.Name == "documentId")?.Value;
            var content = groups.FirstOrDefault(g => g.Success && g.Name == "content")?.Value;
            if (!string.IsNullOrEmpty(categoryId))
            {
                // A category is looked up as a Tag whose Id equals categoryId.
                var categoryEnvelope = FindCategory(categoryId);
                if (categoryEnvelope == null)
                {
                    return CheckerResult.Invalid;
                }
            }

            if (!string.IsNullOrEmpty(documentId))
            {
                // Passing categoryId additionally requires a DocumentTag linking this document to
                // that category.
                var docEnvelope = FindDocument(documentId, categoryId);
                if (docEnvelope == null)
                {
                    return CheckerResult.Invalid;
                }
                return CheckEnContent(documentId, content);
            }
            return CheckerResult.Valid;
        }

        /// <summary>
        /// documentType is a required group, so it is at least an empty string. An empty or
        /// unlisted type fails the dictionary lookup and gives invalid.
        /// </summary>
        private string CheckDocumentTypePath(MatchCollection documentTypesMatchs)
        {
            var groups = documentTypesMatchs.First().Groups.Cast<Group>();
            var documentType = groups.FirstOrDefault(g => g.Success && g.Name == "documentType")?.Value;
            var documentId = groups.FirstOrDefault(g => g.Success && g.Name == "documentId")?.Value;
            var content = groups.FirstOrDefault(g => g.Success && g.Name == "content")?.Value;
            if (!DocTypesDic.TryGetValue(documentType, out var dbDocTypes))
            {
                return CheckerResult.Invalid;
            }
            if (!string.IsNullOrEmpty(documentId))
            {
                // The mapped array limits the query to those stored types. For example, the
                // "image" type accepts a document whose DocumentType is "image/png".
                var envelope = FindDocument(documentId, null, dbDocTypes);
                if (envelope == null)
                {
                    return CheckerResult.Invalid;
                }
                return CheckEnContent(documentId, content);
            }
            return CheckerResult.Valid;
        }

        private string CheckDocumentDraftPath(MatchCollection documentDraftMatchs)
        {
            var groups = documentDraftMatchs.First().Groups.Cast<Group>();
            var documentType = groups.FirstOrDefault(g => g.Success && g.Name == "documentType")?.Value;
            var documentId = groups.FirstOrDefault(g => g.Success && g.Name == "documentId")?.Value;
            var content = groups.FirstOrDefault(g => g.Success && g.Name == "content")?.Value;

            if (!string.IsNullOrEmpty(documentId))
            {
                object data = null;
                var publishTypes = new[] { "requests", "todos", "requesthistory", "todohistory" };
                if (documentType == "documents")
                {
                    data = FindData<DocumentDraft>(DocumentDraft.ParseId(documentId));
                }
                else if (!string.IsNullOrEmpty(documentType) && publishTypes.Contains(documentType))
                {
                    data = FindData<PublishRequest>(documentId);
                }
                if (data == null)
                {
                    return CheckerResult.Invalid;
                }
                return CheckEnContent(documentId, content);
            }
            return CheckerResult.Valid;
        }

        private string CheckSoftDeletedPath(MatchCollection categoryMatches)
        {
            // Soft-deleted routes are invalid unless this setting equals "true", ignoring case. A
            // missing key reads as null and also disables them.
            var enabled = string.Equals(_configuration[ConfigurationKeys.SoftDelete_Enable], "true", System.StringComparison.OrdinalIgnoreCase);
            if (!enabled)
                return CheckerResult.Invalid;
            var groups = categoryMatches.First().Groups.Cast<Group>();
            var documentId = groups.FirstOrDefault(g => g.Success && g.Name == "documentId")?.Value;
            if (!string.IsNullOrEmpty(documentId))
            {
                // Only the soft-deleted set is queried, so a live document with the same id does
                // not qualify. FindDocument's role rules are not applied here.
                var docEnvelope = FindSoftDeletedData<Document>(documentId);
                if (docEnvelope == null)
                {
                    return CheckerResult.Invalid;
                }
                return CheckEnContent(documentId, "");
            }
            return CheckerResult.Valid;
        }

        /// <summary>
        /// The result depends only on the view-data-monitoring role.
        /// </summary>
        private string CheckDataMonitoringPath(MatchCollection categoryMatches)
        {
            if (!HasAnyRequiredRole(new string[] { "view-data-monitoring" }))
            {
                return CheckerResult.Invalid;
            }
            return CheckerResult.Valid;
        }

        /// <summary>
        /// Returns null when no Tag has this Id.
        /// </summary>
        private Envelope<Tag> FindCategory(string categoryId)
        {
            var envelope = this._storageSession.Query<Tag>().FirstOrDefault(t => t.Id == categoryId);
            return envelope;
        }

        /// <summary>
        /// 查找指定的文档，需要注意的是文档的类型
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="categoryId"></param>
        /// <param name="dbDocTypes"></param>
        /// <returns></returns>
        private Envelope<Document> FindDocument(string documentId, string categoryId = null, string[] dbDocTypes = null)
        {
            // The type filter applies only when dbDocTypes is given. The category link and role
            // checks that follow can each turn a found document into null.
            var envelope = _storageSession.Query<Document>().FirstOrDefault(d => d.Id == documentId &&
            (dbDocTypes == null || dbDocTypes.Contains(d.Value.DocumentType)));
            if (!string.IsNullOrEmpty(categoryId))
            {
                var tagEnvelope = _storageSession.Query<DocumentTag>()
                                                                .Where(dt => dt.Value.TagId == categoryId
                                                                && dt.Value.DocumentId == documentId)
                                                                .FirstOrDefault();
                if (tagEnvelope == null)
                {
                    return null;
                }
            }
            if (envelope != null)
            {
                // The three report types listed need view-report and "dbd" needs view-dashboard.
                // Every other document type passes with no role check.
                if (new[] { "rdl", "rdlx", "rdlx-template" }
            .Contains(envelope.Value.DocumentType) && !HasAnyRequiredRole(new string[] { "view-report" }))
                    return null;
                if (envelope.Value.DocumentType == "dbd" && !HasAnyRequiredRole(new string[] { "view-dashboard" }))
                {
                    return null;
                }
            }
            return envelope;
        }

        /// <summary>
        /// Returns the first envelope of type T with a matching Id, or null.
        /// </summary>
        private Envelope<T> FindData<T>(string id)
        {
            var envelope = _storageSession.Query<T>().FirstOrDefault(d => d.Id == id);

            return envelope;
        }

        /// <summary>
        /// Same lookup as FindData but over QuerySoftDeleted, so only soft-deleted items are found.
        /// </summary>
        private Envelope<T> FindSoftDeletedData<T>(string id)
        {
            var envelope = this._storageSession
                            .QuerySoftDeleted<T>()
                            .FirstOrDefault(d => d.Id == id);

            return envelope;
        }

        /// <summary>
        /// True when any requested role equals one of the current user's roles by exact,
        /// case-sensitive comparison. An empty array gives false.
        /// </summary>
        private bool HasAnyRequiredRole(string[] requiredRoles)
        {
            return requiredRoles.Any(r => _storageSession.CurrentUser.Roles.Any(cr => cr == r));
        }
    }
}
