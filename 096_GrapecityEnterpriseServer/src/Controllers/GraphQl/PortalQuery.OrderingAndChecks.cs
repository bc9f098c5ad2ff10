/*
 * Checks the current storage user's roles, sorts document sets by a comma-separated list of keys,
 * reads the trial-mode setting, and lists the documents that a given document references which a
 * given role has no access entry for. The public queryable OrderDocuments wraps each envelope in a
 * DocEnvWrapper and passes it to the internal overload, which joins locale data, chains
 * OrderBy/ThenBy calls and projects back to the wrappers. The enumerable overload applies the same
 * key syntax in memory with a smaller key set. ResolveIsDocumentRoleChanged resolves references,
 * filters them by document type through GetSpecifiedDocRefedDscs, removes duplicates and tests
 * each child's ACL entries.
 */
using Akka.Actor;
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using static Grapecity.Enterprise.Server.Controllers.GraphQl.PortalQuery;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public partial class PortalQuery : ObjectGraphType
    {

        /// <summary>
        /// Each id in the user's organization id path becomes "&lt;id&gt;$orgadmin", and a role
        /// must match one exactly, with case respected; for path "/a/b" the accepted roles are
        /// "a$orgadmin" and "b$orgadmin".
        /// </summary>
        public bool CheckCurrentUserIsOrgAdmin(IStorageSession session)
        {
            var orgAdminPaths = session.CurrentUser.GetOrganizationIdPath().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => $"{id}$orgadmin").ToList();
            return session.CurrentUser.Roles.Any(r=> orgAdminPaths.Contains(r));
        }

        /// <summary>
        /// Superusers pass at once; otherwise the role list holds "approver" plus
        /// "&lt;id&gt;$orgadmin" and "&lt;id&gt;$orgapprover" for each organization id in the path,
        /// all lowercased, and each role is lowercased before comparison, so "Approver" also
        /// matches.
        /// </summary>
        public bool CheckCurrentUserIsApprover(IStorageSession session)
        {
            var orgAdminPaths = new List<string>() { "approver" };
            var currentUser = session.CurrentUser;
            currentUser.GetOrganizationIdPath().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => $"{id}")
                .ToList().ForEach(id => {
                    orgAdminPaths.Add((id + "$orgadmin").ToLower());
                    orgAdminPaths.Add((id + "$orgapprover").ToLower());
                });
            var adminPath = currentUser.IsSuperUser() || currentUser.Roles.Any(r => orgAdminPaths.Contains(r.ToLower()));
            return adminPath;
        }

        /// <summary>
        /// A null or empty orderBy returns the query unchanged; otherwise the envelopes are wrapped
        /// so the internal overload can sort them, and then unwrapped.
        /// </summary>
        public static IQueryable<Envelope<Storage.Document>> OrderDocuments(string lng, string orderBy, IStorageSession session, IQueryable<Envelope<Storage.Document>> documents)
        {
            if (!string.IsNullOrEmpty(orderBy))
            {
                var wrappers = documents.Select(d => new DocEnvWrapper { Env = d });
                return OrderDocuments(lng, orderBy, session, wrappers).Select(w => w.Env);
            }
            return documents;
        }

        /// <summary>
        /// orderBy must be non-null because it is split at once; the public overload guarantees
        /// this.
        /// </summary>
        internal static IQueryable<DocEnvWrapper> OrderDocuments(string lng, string orderBy, IStorageSession session, IQueryable<DocEnvWrapper> documents)
        {
            // "-name, created" yields the keys "-name" and "created"; surrounding spaces are
            // trimmed from each key.
            var orderByList = orderBy.Split(new char[] { ',' }).Select(s => s.Trim());
            
            // The locale-joined query is the source for all ordering, so the "type" and "ext" keys
            // can sort on localized text.
            var originDocWrapper = LocaleDocEnvWrapper.GenerateQuery(lng, session, documents, orderByList);
            IOrderedQueryable<LocaleDocEnvWrapper> orderedDocWrapper = null;
            foreach (var item in orderByList)
            {
                // A leading '-' means descending; a leading '+' or no prefix means ascending.
                var asc = !item.StartsWith("-");
                // TrimStart strips every leading '+' or '-', and any key not listed below is
                // ignored without error.
                switch (item.TrimStart(new[] { '+', '-' }))
                {
                    case "name":
                        CheckNextOrder<string>(d=>d.EnvWrapper.Env.Value.Title);
                        break;
                    case "updateBy":
                        CheckNextOrder<string>(d => d.EnvWrapper.Env.Value.ModifierName);
                        break;
                    case "updated":
                    case "modified":
                        CheckNextOrder<DateTime>(d => d.EnvWrapper.Env.Modified);
                        break;
                    case "type":
                        CheckNextOrder<string>(d => d.DocTypeLocale.Value.Text);
                        break;
                    case "created":
                        CheckNextOrder<DateTime>(d => d.EnvWrapper.Env.Created);
                        break;
                    case "description":
                        CheckNextOrder<string>(d => d.EnvWrapper.Env.Value.Description);
                        break;
                    case "ext":
                        CheckNextOrder<string>(d => d.DocExtLocale.Value.Text);
                        break;
                    case "meta":
                        CheckNextOrder<string>(d => d.EnvWrapper.Env.Value.Meta);
                        break;
                }
                // The first recognized key starts the ordering with OrderBy or OrderByDescending,
                // and each later one adds ThenBy or ThenByDescending, so earlier keys take
                // priority: "-modified,name" sorts by Modified descending, then by Title.
                void CheckNextOrder<T>(Expression<Func<LocaleDocEnvWrapper, T>> keySelector)
                {
                    orderedDocWrapper
                    = asc ? (orderedDocWrapper == null ? originDocWrapper.OrderBy(keySelector) : orderedDocWrapper.ThenBy(keySelector))
                        : (orderedDocWrapper == null ? originDocWrapper.OrderByDescending(keySelector) : orderedDocWrapper.ThenByDescending(keySelector));
                }
            }

            // When no key was recognized, the original wrappers are returned and the locale join
            // is left out.
            if (orderedDocWrapper == null) { return documents; }
            return orderedDocWrapper.Select(w => w.EnvWrapper);
        }

        /// <summary>
        /// In-memory variant: it accepts only name, modified, type (the raw DocumentType, not
        /// localized text), created and description, and it throws if orderBy is null.
        /// </summary>
        public static IEnumerable<Envelope<Storage.Document>> OrderDocuments(string orderBy, IEnumerable<Envelope<Storage.Document>> documents)
        {
            var orderByList = orderBy.Split(new char[] { ',' }).Select(s => s.Trim());
            IOrderedEnumerable<Envelope<Storage.Document>> ordered = null;
            foreach (var item in orderByList)
            {
                var asc = !item.StartsWith("-");
                switch (item.TrimStart(new[] { '+', '-' }))
                {
                    case "name":
                        CheckNextOrder(d => d.Value.Title);
                        break;
                    case "modified":
                        CheckNextOrder(d => d.Modified);
                        break;
                    case "type":
                        CheckNextOrder(d => d.Value.DocumentType);
                        break;
                    case "created":
                        CheckNextOrder(d => d.Created);
                        break;
                    case "description":
                        CheckNextOrder(d => d.Value.Description);
                        break;
                }

                void CheckNextOrder<T>(Func<Envelope<Storage.Document>, T> keySelector)
                {
                    ordered
                    = asc ? (ordered == null ? documents.OrderBy(keySelector) : ordered.ThenBy(keySelector))
                        : (ordered == null ? documents.OrderByDescending(keySelector) : ordered.ThenByDescending(keySelector));
                }
            }
            // The cast lets ?? combine both operand types; when no key matched, the input sequence
            // is returned in its original order.
            return (IEnumerable<Envelope<Storage.Document>>)ordered ?? documents;
        }

        /// <summary>
        /// A missing "Server:TrialMode" setting counts as false, and a value bool.Parse cannot read
        /// throws; superusers are never counted as trial users.
        /// </summary>
        private static bool IsTrialUser(QueryContext context)
        {
            var configuration = context.Services.GetRequiredService<IConfiguration>();
            var trialMode = bool.Parse(configuration["Server:TrialMode"] ?? "false");
            return trialMode && !context.StorageSession.CurrentUser.IsSuperUser();
        }

        /// <summary>
        /// Takes the references of the first resolved document, keeps those whose type equals
        /// docType without regard to case, drops any listed in excludedExts, then resolves the
        /// references of the remaining documents and returns only their DSC references.
        /// </summary>
        private List<DocumentRefDescriptionExt> GetSpecifiedDocRefedDscs(IStorageSession adminSession, IDocumentRefResolver resolver, Dictionary<(string DocumentId, int DocumentRev), List<DocumentRefDescriptionExt>> docRefDic, string docType, string excludedExts = null)
        {
            var result = new List<DocumentRefDescriptionExt>();
            // Callers only reach this after checking that docRefDic has at least one entry.
            var docIds = docRefDic.Values.FirstOrDefault().Where(v => v.Description.DocumentType.ToUpper() == docType.ToUpper())
                .Select(v => (v.Description.DocumentId, v.Description.DocumentRev)).ToList();
            if (!string.IsNullOrWhiteSpace(excludedExts))
            {
                // Extensions may be separated by commas or semicolons, and empty pieces are
                // discarded.
                var exts = excludedExts.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (var m=0; m< docIds.Count; m++)
                {
                    var item = docIds[m];
                    var doc = adminSession.Get<Server.Storage.Document>(item.DocumentId);
                    // A document that cannot be loaded is dropped as well as one whose FileExt is
                    // on the exclusion list, compared without regard to case.
                    if (doc is null || exts.Contains(doc.Value.FileExt, StringComparer.OrdinalIgnoreCase))
                    {
                        docIds.Remove(item);
                        // Removing shifts the next item into index m, so m is stepped back to keep
                        // that item from being skipped.
                        m--;
                    }
                }
            }
            if (docIds.Count > 0)
            {
                // Skipping the resolve when nothing is left avoids a lookup on an empty id list.
                var lookups = resolver.Resolve(docIds, true);
                var children = lookups.ToDictionary(k => k.Key, v => v.ToList()).Values;
                foreach (var child in children)
                {
                    // Only DSC references of each resolved document are collected; other types are
                    // discarded.
                    var children1 = child.Where(v => v.Description.DocumentType.ToUpper() == "DSC").ToList();
                    if (children1.Any())
                    {
                        result.AddRange(children1);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the references of documentId whose ACL entries contain neither the given role
        /// nor "Everyone", as DocumentInfo items.
        /// </summary>
        private object ResolveIsDocumentRoleChanged(IResolveFieldContext<object> context)
        {
            var documentId = context.GetArgument<string>("documentId");
            var roleName = context.GetArgument<string>("role");
            var queryContext = context.GetQueryContext() as QueryContext;
            var session = queryContext.StorageSession;

            var resolver = queryContext.Services.GetRequiredService<IDocumentRefResolver>();
            var doc = session.Fetch<Document>(documentId);
            string docType = doc.Value.DocumentType;
           
            var info = new List<DocumentInfo>();
            // ACL entries and the referenced documents are read through a session impersonating
            // the local admin user, which is disposed when this block ends.
            using (var adminSession = session.Impersonate(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
            {
                // Only one document is resolved, so the dictionary holds at most one entry, and
                // FirstOrDefault below takes its references.
                var lookup = resolver.Resolve(new List<(string, int)>() { (doc.Id, doc.Version) }, true);
                var docRefDic = lookup.ToDictionary(k => k.Key, v => v.ToList());

                if (docRefDic.Count() > 0)
                {
                    var children = new List<DocumentRefDescriptionExt>();
                    List<(string Id, string Name, string Type)> uniqueChildren;
                    // For DBD documents, DSC references are removed and replaced by the DSC
                    // documents that referenced "smdsc" documents point to.
                    if (docType.ToUpper() == "DBD")
                    {
                        children = docRefDic.Values.FirstOrDefault().Where(v => v.Description.DocumentType.ToUpper() != "DSC")
                       .ToList();
                        var sgws = GetSpecifiedDocRefedDscs(adminSession, resolver, docRefDic, "smdsc");
                        if (sgws.Any())
                        {
                            children.AddRange(sgws);
                        }
                    }
                    else if (docType.ToUpper() == "RDL" || docType.ToUpper() == "RDLX")
                    {
                        // For RDL and RDLX, a DSC reference is kept only when it is a direct
                        // child; DSCs behind "smdsc" documents and behind "dataset" documents not
                        // carrying the "cdst" extension are then added.
                        children = docRefDic.Values.FirstOrDefault()
                            .Where(v => v.Description.DocumentType.ToUpper() != "DSC" || v.IsDirectChild)
                            .ToList();
                        var sgws = GetSpecifiedDocRefedDscs(adminSession, resolver, docRefDic, "smdsc");
                        if (sgws.Any())
                        {
                            children.AddRange(sgws);
                        }
                        var cdst = GetSpecifiedDocRefedDscs(adminSession, resolver, docRefDic, "dataset", "cdst");
                        if (cdst.Any())
                        {
                            children.AddRange(cdst);
                        }
                    }
                    else
                    {
                        // Any other document type keeps every reference unfiltered.
                        children = docRefDic.Values.FirstOrDefault();
                    }
                    

                    // Deduplicates by document id, keeping the name and type from the first
                    // occurrence, so a DSC reached by several paths is checked once.
                    uniqueChildren = new List<(string Id, string Name, string Type)>();
                    foreach (var child in children)
                    {
                        if (!uniqueChildren.Any(i => i.Item1 == child.Description.DocumentId))
                        {
                            uniqueChildren.Add((child.Description.DocumentId, child.Description.DocumentName, child.Description.DocumentType));
                        }
                    }
                     

                    foreach (var child in uniqueChildren)
                    {
                        // Each ACL entry's key is used as a role name for the comparison below.
                        var dscIdTags = adminSession.GetAclEntries<Document>(child.Id);
                        var roles = dscIdTags.Select(p => p.Key).ToList();
                        // Role names are compared without regard to case; a child granted to the
                        // role or to "Everyone" is not reported.
                        if (!roles.Any(r => r.Equals(roleName, StringComparison.OrdinalIgnoreCase) || r.Equals("Everyone", StringComparison.OrdinalIgnoreCase)))
                        {
                            info.Add(new DocumentInfo
                            {
                                DocumentId = child.Id,
                                DocumentName = child.Name,
                                DocumentType = child.Type,
                            });
                        }
                    }
                }          
            }
            // The result is empty when the document has no references or every child already
            // grants the role or "Everyone".
            return info;
        }
    }

}
