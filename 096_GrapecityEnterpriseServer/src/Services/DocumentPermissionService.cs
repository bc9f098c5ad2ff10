/*
 * Computes role permission changes for stored documents, applies them to the documents, their
 * drafts and documents they reference, and writes an audit entry describing them.
 * ChangePermissionAsync merges grant and revoke lists into one new mask per role. It passes full
 * Read|Execute|Interact grants on to referenced documents, and theme grants on to the fonts a
 * theme references. ApplyMinNeededPermissionAsync finds referenced documents a role cannot reach
 * and sends them through GrantExecutePermission, which for each document merges grants, calls
 * ApplyChanges, sends follow-up requests and logs the change. Custom, non-enum permission strings
 * are split off, filtered against plugin definitions and stored separately. Audit text turns role
 * keys into organization name paths fetched from the identity server with the cached token.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Text;
using System.Net.Http;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services.ImportExportService;

namespace Grapecity.Enterprise.Server.Services
{
    internal class DocumentPermissionService : IDocumentPermissionService
    {
        /// <summary>
        /// Source of the token sent to the identity server when audit descriptions resolve
        /// organization names.
        /// </summary>
        private readonly ITokenCache _tokenCache;
        /// <summary>
        /// Read for the IdentityServer:Url setting used by GetOrgNamePath.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Static, so every instance of the service sends organization lookups through this one
        /// client.
        /// </summary>
        static readonly HttpClient _httpClient = new HttpClient();

        public DocumentPermissionService(ITokenCache tokenCache, IConfiguration configuration)
        {
            _tokenCache = tokenCache;
            _configuration = configuration;
        }

        /// <summary>
        /// Stamps documentId onto every grant and revoke, which changes the caller's objects. It
        /// then adds only grants that are not already stored and removes only revokes that are.
        /// Matching uses CustomPermissionComparer, so all three fields must agree exactly. When
        /// currentCustomPermission is null, no filtering happens and every grant is added and every
        /// revoke removed. Example: a stored (doc, r1, X) with grants [(r1, X), (r1, Y)] adds only
        /// (r1, Y).
        /// </summary>
        public void ChangeCustomPermission(IStorageSession session, IDocumentCustomPermissionsCRUDService customPermissionService, string documentId,
            List<DocumentCustomPermission> currentCustomPermission, List<DocumentCustomPermission> grants, List<DocumentCustomPermission> revokes = null)
        {
            if (grants != null && grants.Any())
            {
                // DocumentId has to be set before the comparison below, because the comparer
                // includes it in both equality and hashing.
                grants.ForEach(grnt => grnt.DocumentId = documentId);
                var toAdd = grants;
                if (currentCustomPermission != null)
                    toAdd = grants.Except(currentCustomPermission, new CustomPermissionComparer()).ToList();
                toAdd.ForEach(add =>
                {
                    customPermissionService.Add(session, add);
                });
            }
            if (revokes != null && revokes.Any())
            {
                revokes.ForEach(rvk => rvk.DocumentId = documentId);
                var toRemove = revokes;
                if (currentCustomPermission != null)
                    toRemove = revokes.Intersect(currentCustomPermission, new CustomPermissionComparer()).ToList();
                toRemove.ForEach(rmv =>
                {
                    customPermissionService.Remove(session, rmv);
                });
            }
        }

        /// <summary>
        /// Both grants and revokes must be non-null, since each is projected with Select. For every
        /// role already on the document, revoked bits are cleared first and granted bits are set
        /// afterwards, so a role named in both ends up holding the grant. Example: current
        /// Read|Execute, revoke Execute and grant Execute gives Read|Execute again, and no change
        /// is recorded. The returned NonExistPermissions is a deferred query over grantPermissions.
        /// </summary>
        public async Task<(List<AccessControlEntry> GrantPermission, List<AccessControlEntry> RevokePermissions, IEnumerable<IGrouping<string, Operations>> NonExistPermissions)> ChangePermissionAsync(IStorageSession adminSession, Envelope<Document> document, IReadOnlyDictionary<string, Operations> currentPermissions, List<AccessEntryDto> grants, List<AccessEntryDto> revokes, IServiceProvider serviceProvider)
        {
            // cbr ORs each entry's Ops list into a single mask; an entry with an empty Ops list
            // makes Aggregate throw.
            var grantPermissions = grants.Select(cbr).ToList();
            var revokePermissions = revokes.Select(cbr).ToList();

            var changeList = new Dictionary<string, Operations>();

            foreach (var role in currentPermissions)
            {
                var ops = role.Value;
                // Revokes run before grants for the same role, which makes grants win when both
                // name the same bits.
                revokePermissions.Where(r => r.Role == role.Key).Select(r => r.Operations).ToList()
                    .ForEach(o => ops &= ~o);
                grantPermissions.Where(r => r.Role == role.Key).Select(r => r.Operations).ToList()
                    .ForEach(o => ops |= o);
                // The bit with value 1 is removed from every mask this method writes.
                ops &= ~(Operations)1;
                // Only masks that differ from the stored value are recorded. Because bit 1 is
                // cleared above, a role that currently holds that bit is recorded even when
                // nothing was granted or revoked for it.
                if (ops != role.Value)
                {
                    changeList.Add(role.Key, ops);
                }
            }
            // Roles granted here but absent from the document's ACL; revokes for such roles are
            // ignored. GroupBy gives each role once, so the Add below cannot collide with a key
            // added in the first loop.
            var nonExistPermissions = grantPermissions.Where(r => !currentPermissions.ContainsKey(r.Role)).GroupBy(r => r.Role, r => r.Operations);
            foreach (var i in nonExistPermissions)
            {
                var ops = Operations.None;
                // Several grant entries for the same new role are ORed into a single mask.
                i.ToList().ForEach(o => ops |= o);
                ops &= ~(Operations)1;
                changeList.Add(i.Key, ops);
            }

            Envelope<DocumentDraft> draft = null;
            // A draft linked to the document through DocumentToDraftRef receives the same per-role
            // masks as the document.
            var draftRef = adminSession.Query<DocumentToDraftRef>().FirstOrDefault(m => m.Value.DocumentId == document.Id);
            if (draftRef != null)
            {
                draft = adminSession.Query<DocumentDraft>().FirstOrDefault(m => m.Id == draftRef.Value.DraftId);
            }


            foreach (var change in changeList)
            {
                // Only a change carrying all of Execute, Read and Interact is passed on to the
                // documents this one references. The list of ids returned by that call is not used
                // here.
                if ((change.Value & (Operations.Execute | Operations.Read | Operations.Interact)) == (Operations.Execute | Operations.Read | Operations.Interact))
                {
                    await ApplyReferencedDocumentPermissionAsync<Document>(adminSession, serviceProvider, change.Key, document.Id);
                }
                adminSession.ChangePermission(document, change.Key, change.Value);
                // Acts only when the document is a theme; for other types it does nothing.
                await GrantThemeRefFontPermission(adminSession, document, change.Key, change.Value);
                if (draft != null)
                {
                    adminSession.ChangePermission(draft, change.Key, change.Value);
                }
            }
            // One ApplyChanges covers the document, its draft, theme fonts and the
            // referenced-document changes staged by the calls above.
            adminSession.ApplyChanges();
            return (grantPermissions, revokePermissions, nonExistPermissions);
        }

        /// <summary>
        /// Resolves the references of the document at its current version and examines only the
        /// first resolved group. For each referenced document with a parsable Permission string, it
        /// derives the bits the role needs there and skips the document when the role already holds
        /// them. Changes are staged through ChangePermission; this method never calls ApplyChanges,
        /// so the caller must. Returns the ids of the referenced documents that were changed, or an
        /// empty list when nothing resolves.
        /// </summary>
        public async Task<List<string>> ApplyReferencedDocumentPermissionAsync<T>(IStorageSession adminSession, IServiceProvider serviceProvider, string role, string docId)
        {
            var grantedPermissionDocumentIds = new List<string>();
            var currentDoc = adminSession.Fetch<T>(docId);
            var documentRefResolver = serviceProvider.GetRequiredService<IDocumentRefResolver>();
            var resolvedRefDocs = documentRefResolver.Resolve(new List<(string, int)> { (currentDoc.Id, currentDoc.Version) }, true);
            var directChildAcl = resolvedRefDocs.ToDictionary(k => k.Key, v => v.ToList());
           
            List<(Envelope<T> doc, Operations op)> changeList = new List<(Envelope<T> doc, Operations op)>();
            if (directChildAcl.Any())
            {
                // Only the entries of the first group in the dictionary are examined.
                foreach (var docInfo in directChildAcl.Values.FirstOrDefault())
                {
                    var refDoc = adminSession.Fetch<T>(docInfo.Description.DocumentId);
                    // The ACL is read as Document whatever T is, and is keyed by role.
                    var currentPermissions = await adminSession.GetAclEntriesAsync<Document>(docInfo.Description.DocumentId);
                    if (!string.IsNullOrEmpty(docInfo.Permission))
                    {
                        var docType = docInfo.Description.DocumentType.ToUpper();
                        bool isComponentDoc = docType.ToUpper() == "DSC" || docType.ToUpper() == "SMDSC";
                        // Parsing ignores case; a string that is not an Operations value skips the
                        // referenced document entirely.
                        if (Enum.TryParse<Operations>(docInfo.Permission, true, out var enumResult))
                        {
                            // Direct children are limited to Read, plus Execute for DSC or SMDSC;
                            // indirect references are limited to Execute. Example: a direct DSC
                            // child declared "Read, Execute, Interact" gives Read|Execute; a
                            // direct child of another type gives Read; an indirect one declared
                            // "Read" gives None and is skipped.
                            Operations op = docInfo.IsDirectChild ? enumResult & (isComponentDoc ? (Operations.Read | Operations.Execute) : Operations.Read) : enumResult & Operations.Execute;
                            // When the role has no entry, oldOps stays None, so op | oldOps below
                            // is simply op.
                            if (currentPermissions.TryGetValue(role, out var oldOps))
                            {
                                // CompareTo compares the underlying numeric values, so any
                                // existing mask numerically greater than op cancels the grant,
                                // whether or not it contains op's bits.
                                if (isComponentDoc && oldOps.CompareTo(op) > 0)
                                {
                                    op = Operations.None;
                                }
                                else if (!isComponentDoc && (oldOps & op) != Operations.None)
                                {
                                    // For other types, sharing even one bit with op counts as
                                    // already granted.
                                    op = Operations.None;
                                }
                            }
                            if (op != Operations.None)
                            {
                                // Changes are only collected here and are applied after every
                                // referenced document has been examined.
                                changeList.Add((refDoc, op | oldOps));
                            }
                        }
                    }
                }
                foreach (var item in changeList)
                {
                    grantedPermissionDocumentIds.Add(item.doc.Id);
                    // ChangePermission sets the role's value rather than adding to it, so op
                    // already carries the role's existing bits on the referenced document.
                    adminSession.ChangePermission(item.doc, role, item.op);
                }

            }

            // Ids appear in the order the changes were collected.
            return grantedPermissionDocumentIds;
        }

        /// <summary>
        /// Applies only to documents whose type is exactly "theme" (case-sensitive) and only for a
        /// non-None operation, so revoking leaves referenced fonts untouched. Each document the
        /// theme points to through DocumentReference gets Execute when operation is exactly
        /// Execute, and Read otherwise. Example: Read|Execute|Interact gives Read; Execute gives
        /// Execute. No ApplyChanges is called here.
        /// </summary>
        private async Task GrantThemeRefFontPermission(IStorageSession session, Envelope<Document> document, string role, Operations operation)
        {
            if ("theme".Equals(document.Value.DocumentType) && operation != Operations.None)
            {
                // The id query is left unexecuted and is composed into the document query on the
                // next line.
                var refIdsQuery = session.Query<DocumentReference>().Where(item => item.Value.DocumentId == document.Id).Select(item => item.Value.RefId);
                var refDocs = await session.AsAsync(session.Query<Document>().Where(item => refIdsQuery.Contains(item.Id))).ToListAsync();
                if (refDocs != null && refDocs.Count > 0)
                {
                    foreach (var refDoc in refDocs)
                    {
                        session.ChangePermission(refDoc, role, ((operation) == Operations.Execute ? Operations.Execute : Operations.Read));
                    }

                }
            }
        }

        /// <summary>
        /// Works out which referenced documents the role cannot yet use and grants it the needed
        /// bits on them. A request for full Read|Execute|Interact is narrowed to a Read grant; any
        /// other operation is granted as given. Example: the default Execute grants Execute on each
        /// document that is short of access. DBD documents swap their direct DSC references for the
        /// DSC documents reached through their SMDSC references. Returns the ids that were found
        /// short of access, after they have been granted.
        /// </summary>
        public async Task<List<string>> ApplyMinNeededPermissionAsync<T>(IStorageSession session, IServiceProvider serviceProvider, string documentId, string roleName, Operations operation = Operations.Execute, bool isDraft = false) where T : Document
        {
            var productEdition = session.Services.GetService<IConfiguration>()["ProductEdition"];
            var documentRefResolver = serviceProvider.GetRequiredService<IDocumentRefResolver>();
            var currentDocument = session.Fetch<T>(documentId);
            var documentType = currentDocument.Value.DocumentType;
            // One grant entry for roleName; the narrowing to Read applies only when operation
            // equals the exact three-bit combination.
            var grantPermissions = GetGrantPermissionsWithRole(new List<string>() { roleName }, operation == (Operations.Read | Operations.Execute | Operations.Interact) ? Operations.Read : operation);

            var insufficientDocumentIds = new List<string>();
            // ACL reads and grants run as the local admin, and the impersonated session is
            // disposed when the block ends.
            using (var adminSession = session.Impersonate(Users.LocalAdmin))
            {
                //1. 查询当前文档引用文档
                var directChildAcl = documentRefResolver.Resolve(new List<(string docId, int docVersion)>() { (currentDocument.Id, currentDocument.Version) }, operation != (Operations.Read | Operations.Execute | Operations.Interact), isDraft);

                // The resolver call above passes false as its second argument only for the full
                // Read|Execute|Interact request. Its groups are turned into lists keyed by group
                // key here.
                var refDocDescriptions = directChildAcl.ToDictionary(k => k.Key, v => v.ToList());

                if (refDocDescriptions.Any())
                {
                    var directRefDocs = new List<DocumentRefDescriptionExt>();
                    // The type comparison is case-insensitive because both sides are uppercased.
                    if (documentType.ToUpper() == "DBD")
                    {
                        // Direct DSC references of a DBD are dropped; SMDSC and all other types
                        // are kept.
                        directRefDocs = refDocDescriptions.Values.FirstOrDefault()!.Where(v => v.Description.DocumentType.ToUpper() != "DSC").ToList();

                        //查询引用的refDocDescriptions.Values所属的引用文档列表(存储在嵌套list中),然后判断是否有dsc,有就加入directRefDocs
                        var secondIds = refDocDescriptions.Values.FirstOrDefault()!.Where(v => v.Description.DocumentType.ToUpper() == "SMDSC")
                            .Select(v => (v.Description.DocumentId, v.Description.DocumentRev)).ToList();

                        // The SMDSC references, as (id, revision) pairs, are resolved one level
                        // further to find the DSC documents they use.
                        if (secondIds.Count > 0)
                        {
                            var directRefDocsForDsc = new List<DocumentRefDescriptionExt>();
                            // Unlike the first call, every group returned here is used, not only
                            // the first.
                            var descriptionsChildDsc = documentRefResolver.Resolve(secondIds, true).ToDictionary(k => k.Key, v => v.ToList()).Values;
                            if (descriptionsChildDsc.Count > 0)
                            {
                                // Aggregate is seeded with directRefDocsForDsc, so it fills that
                                // list in place; descriptions and directRefDocsForDsc are the same
                                // list.
                                var descriptions = descriptionsChildDsc.Aggregate(directRefDocsForDsc, (result, next) =>
                                {
                                    var nextDocs = next.Where(v => v.Description.DocumentType.ToUpper() == "DSC").ToList();
                                    if (nextDocs.Count > 0)
                                    {
                                        result.AddRange(nextDocs);
                                    }
                                    return result;
                                });//然后查询被查询文档引用的 smdsc,然后查询调用smdsc引用的dsc文档

                                if (directRefDocsForDsc.Count > 0)
                                {
                                    directRefDocs.AddRange(directRefDocsForDsc);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For every type other than DBD, all entries of the first group are
                        // checked.
                        directRefDocs = refDocDescriptions.Values.FirstOrDefault()!;
                    }

                    // Distinct compares ids case-sensitively.
                    var docIds = directRefDocs.Select(ext => ext.Description.DocumentId).Distinct().ToList();
                    // A document that references itself is taken out of the list so it is not
                    // checked as one of its own references.
                    if (docIds.Any(id => id.ToUpper() == currentDocument.Id.ToUpper()))
                    {
                        docIds.Remove(currentDocument.Id);
                    }
                    //2. 查询引用报表
                    foreach (var refDocId in docIds)
                    {
                        // The ACL is read through the admin session, so the caller's own rights do
                        // not limit what is seen.
                        var refdocAcl = await adminSession.GetAclEntriesAsync<Document>(refDocId);
                        var docRoleNames = new List<string>();
                        if (operation == (Operations.Read | Operations.Execute | Operations.Interact))
                        {
                            // For a full-interaction request, the role must hold all three bits on
                            // the referenced document.
                            docRoleNames = refdocAcl.Where(p => (p.Value & operation) == operation).Select(p => p.Key).ToList();
                        }
                        else
                        {
                            // For any other request, having an ACL entry of any kind is enough.
                            docRoleNames = refdocAcl.Select(p => p.Key).ToList();
                        }
                        // Matches either roleName or Everyone, ignoring case. Example: an entry
                        // "everyone" with Read|Execute|Interact satisfies a full-interaction check
                        // for any role.
                        if (!docRoleNames.Any(r => r.ToUpper() == roleName.ToUpper() || r.ToUpper() == "Everyone".ToUpper()))
                        {
                            insufficientDocumentIds.Add(refDocId);
                        }
                    }
                }
                if (insufficientDocumentIds.Count != 0)
                {
                    // That overload loads current ACLs itself, merges the grant into each
                    // document, applies the changes and writes an audit entry per document.
                    GrantExecutePermission(adminSession, serviceProvider, insufficientDocumentIds, grantPermissions);
                }
            }

            return insufficientDocumentIds;
        }

        /// <summary>
        /// 授予当前角色对被引用文档及其本身的权限
        /// </summary>
        /// <param name="roleNames">角色</param>
        /// <param name="operation">执行权限/读取权限</param>
        /// <returns></returns>
        public List<AccessControlEntry> GetGrantPermissionsWithRole(List<string> roleNames, Operations operation = Operations.Execute)
        {
            // Builds one entry per role name, in input order, each holding only the given
            // operation. Duplicate names produce duplicate entries, which
            // AddNewPermissionToDocument later ORs together.
            AccessControlEntry map(AccessEntryDto dto) => new AccessControlEntry()
            {
                Role = dto.Role,
                Operations = dto.Ops.Aggregate((oo, o) => oo | o)
            };
            var cbr = new Func<AccessEntryDto, AccessControlEntry>(map);
            var lstPerm = new List<AccessEntryDto>();
            foreach (var role in roleNames)
            {
                lstPerm.Add(new AccessEntryDto()
                {
                    Role = role,
                    Ops = new List<Operations>() { operation }
                });
            }
            var permisions = lstPerm.Select(cbr).ToList();
            return permisions;
        }

        /// <summary>
        /// 授予执行权限给引用的文档
        /// </summary>
        /// <param name="adminSession">实际访问文档会话</param>
        /// <param name="dicDocsPermissions">key是文档id，value查询到的文档id对应的权限</param>
        public void GrantExecutePermission(IStorageSession adminSession, Dictionary<string, List<AccessControlEntry>> dicDocsPermissions, IServiceProvider serviceProvider, IReadOnlyDictionary<string, IReadOnlyDictionary<string, Operations>> docsCurrentPermissions = null)
        {
            // Only ids that exist as Document records are processed; dictionary keys with no
            // stored document are skipped. When docsCurrentPermissions is supplied it is used as
            // is and no ACL is fetched.
            var listDocument = adminSession.Query<Document>().Where(doc => dicDocsPermissions.Keys.Contains(doc.Id)).ToList();
            var currentPermissions = docsCurrentPermissions ?? adminSession.GetAclEntriesTable<Document>(doc => dicDocsPermissions.Keys.Contains(doc.Id));
            foreach (var curDoc in listDocument)
            {
                // A document with no ACL row starts from an empty map, so every grant counts as a
                // new role for it.
                var currentPermission = currentPermissions.Keys.Contains(curDoc.Id) ? currentPermissions[curDoc.Id] : new Dictionary<string, Operations>();
                var (dicCurrentPermissions, nonExistPermissions) = AddNewPermissionToDocument(adminSession, curDoc, dicDocsPermissions[curDoc.Id], currentPermission);
                // Changes are applied per document before the follow-up requests and the audit
                // entry for that document.
                adminSession.ApplyChanges();
                AfterAddNewPermissionToDocument(adminSession, curDoc, serviceProvider, nonExistPermissions, dicCurrentPermissions);
                // The audit entry lists only grants; revokes are passed as an empty map.
                AddAuditLog(adminSession, serviceProvider, dicCurrentPermissions, new Dictionary<string, Operations>(), curDoc);
            }
        }

        /// <summary>
        /// 权限操作后要做的事情
        /// </summary>
        /// <param name="session"></param>
        /// <param name="document"></param>
        /// <param name="serviceProvider"></param>
        /// <param name="nonExistPermissions"></param>
        public void AfterAddNewPermissionToDocument(IStorageSession session, Envelope<Document> document, IServiceProvider serviceProvider, IEnumerable<IGrouping<string, Operations>> nonExistPermissions, Dictionary<string, Operations> changeList)
        {
            // Runs only when the file extension ends with "cdst". For each newly added role whose
            // key begins with a GUID, it posts a refresh request through the loopback client, once
            // per distinct GUID. Example: a key made of a 36-character hyphenated GUID followed by
            // "$orgadmin" parses its first 36 characters as the GUID.
            if (document.Value.FileExt.EndsWith("cdst"))
            {
                var httpClient = serviceProvider.GetRequiredService<IHttpLoopback2>();
                // A HashSet, so several new roles sharing the same GUID prefix produce one
                // request.
                var idList = new HashSet<Guid>();
                foreach (var perm in nonExistPermissions)
                {
                    var id = perm.Key;
                    if (!string.IsNullOrEmpty(id) && id.Length >= 36)
                    {
                        if (Guid.TryParse(id.Substring(0, 36), out var guid))
                        {
                            idList.Add(guid);
                        }
                    }
                }
                foreach (var id in idList)
                {
                    var requestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, $"/api/datasetmanagement/refreshCot/{document.Id}/{id}");
                    // The method returns without waiting for these requests to complete.
                    httpClient.SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead, true);

                }
            }
        }

        /// <summary>
        /// 授予执行权限给引用的文档
        /// </summary>
        /// <param name="adminSession">实际访问文档会话</param>
        /// <param name="refDocIds">被引用的文档id列表</param>
        /// <param name="grantPermissions">要授予的权限</param>
        public void GrantExecutePermission(IStorageSession adminSession, IServiceProvider serviceProvider, List<string> refDocIds, List<AccessControlEntry> grantPermissions)
        {
            // Behaves like the dictionary overload, except that the same grant list is applied to
            // every document. Before merging, the list is adjusted for DSC and SMDSC documents,
            // and current ACLs are always fetched here.
            var listDocument = adminSession.Query<Document>().Where(doc => refDocIds.Contains(doc.Id)).ToList();
            var currentPermissions = adminSession.GetAclEntriesTable<Document>(doc => refDocIds.Contains(doc.Id));
            foreach (var curDoc in listDocument)
            {
                var currentPermission = currentPermissions.Keys.Contains(curDoc.Id) ? currentPermissions[curDoc.Id] : new Dictionary<string, Operations>();
                var docGrantPermissions = GrantExecuteReadPermissionForDatasource(curDoc, grantPermissions);
                var (dicCurrentPermissions, nonExistPermissions) = AddNewPermissionToDocument(adminSession, curDoc, docGrantPermissions, currentPermission);
                adminSession.ApplyChanges();
                AfterAddNewPermissionToDocument(adminSession, curDoc, serviceProvider, nonExistPermissions, dicCurrentPermissions);
                AddAuditLog(adminSession, serviceProvider, dicCurrentPermissions, new Dictionary<string, Operations>(), curDoc);
            }
        }

        /// <summary>
        /// 解决datasource类型文件在讨论交互时，无权限查看报表的问题。应当授予当前角色该datasource的执行，只读权限
        /// 目前已知的引用datasource文件的文档类型有放置在报表画布上的datasource和dsc两种情况
        /// 如需引入其他类型的datasource，这个函数可能不再适用
        /// </summary>
        /// <param name="document"></param>
        /// <param name="grantPermissions"></param>
        /// <returns></returns>
        public List<AccessControlEntry> GrantExecuteReadPermissionForDatasource(Envelope<Document> document, List<AccessControlEntry> grantPermissions)
        {
            // Returns the input list unchanged, as the same instance, for any type other than DSC
            // or SMDSC. For those two types it returns copies in which every entry holding Read
            // without Execute also gets Execute. Example: Read becomes Read|Execute; Execute alone
            // and Read|Execute stay as they were.
            var documentType = document.Value.DocumentType.ToUpper();
            if (documentType is not "DSC" and not "SMDSC")
                return grantPermissions;
            var newPermissions = new List<AccessControlEntry>();
            foreach (var ace in grantPermissions)
            {
                var newAce = new AccessControlEntry()
                {
                    Role = ace.Role,
                    Operations = ace.Operations
                };
                if ((ace.Operations & (Operations.Read | Operations.Execute)) == Operations.Read)
                {
                    newAce.Operations |= Operations.Execute;
                }
                newPermissions.Add(newAce);
            }
            return newPermissions;
        }

        /// <summary>
        /// 为文档添加新权限
        /// </summary>
        /// <param name="session">实际访问文档会话</param>
        /// <param name="document">文档</param>
        /// <param name="grantPermissions">要授予给文档的权限</param>
        /// <returns></returns>
        public (Dictionary<string, Operations> DicAcl, IEnumerable<IGrouping<string, Operations>> NonExistPermissions) AddNewPermissionToDocument<T>(IStorageSession session, Envelope<T> document, List<AccessControlEntry> grantPermissions, IReadOnlyDictionary<string, Operations> currentPermissions) where T : Document
        {
            // A grant-only version of the merge in ChangePermissionAsync: existing bits are kept
            // and only bit 1 can be removed. Each changed role is staged with ChangePermission,
            // but ApplyChanges is left to the caller. Returns the new mask per changed role and a
            // deferred grouping of the roles that were not on the document before.
            var changeList = new Dictionary<string, Operations>();
            foreach (var role in currentPermissions)
            {
                var ops = role.Value;
                grantPermissions.Where(r => r.Role == role.Key).Select(r => r.Operations).ToList()
                    .ForEach(o => ops |= o);
                // As in ChangePermissionAsync, bit value 1 is stripped, so a stored mask
                // containing it is recorded as a change.
                ops &= ~(Operations)1;
                if (ops != role.Value)
                {
                    changeList.Add(role.Key, ops);
                }
            }
            // Deferred query; callers enumerate it again later, and it reads grantPermissions each
            // time.
            var nonExistPermissions = grantPermissions.Where(r => !currentPermissions.ContainsKey(r.Role)).GroupBy(r => r.Role, r => r.Operations);
            foreach (var i in nonExistPermissions)
            {
                var ops = Operations.None;
                i.ToList().ForEach(o => ops |= o);
                ops &= ~(Operations)1;
                changeList.Add(i.Key, ops);
            }
            foreach (var change in changeList)
            {
                session.ChangePermission(document, change.Key, change.Value);
            }
            return (changeList, nonExistPermissions);
        }

        /// <summary>
        /// 移除对某文档的访问权限
        /// </summary>
        /// <param name="adminSession">实际操作文档会话</param>
        /// <param name="document">文档</param>
        /// <param name="currentPermissions">文档的角色授权列表</param>
        /// <param name="allSubOrgs">子租户列表</param>
        public void RemovePermissionsOfDocument(IStorageSession adminSession, Envelope<Document> document, Dictionary<string, Operations> currentPermissions, IEnumerable<TenantBizModel> allSubOrgs = null)
        {
            // Sets every role on the document, and on its linked draft, to None and writes None
            // back into currentPermissions. When sub-organizations are given, only roles whose key
            // contains a sub-organization id are cleared, and the "$orgadmin" role of each
            // organization on the document's path is kept. Shared resource types in the "ZH"
            // edition get Everyone reset to Execute. No ApplyChanges is called.
            var productEdition = adminSession.Services.GetService<IConfiguration>()["ProductEdition"];
            Envelope<DocumentDraft> draft = null;
            var draftRef = adminSession.Query<DocumentToDraftRef>().FirstOrDefault(m => m.Value.DocumentId == document.Id);
            if (draftRef != null)
            {
                draft = adminSession.Fetch<DocumentDraft>(draftRef.Value.DraftId);
            }
            var roles = currentPermissions.Keys.ToList();
            // Example: OrganizationIdPath "/a/b" gives ["a$orgadmin", "b$orgadmin"]; a null path
            // gives an empty list.
            var orgAdminIds = (document.Value.OrganizationIdPath ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Select(id => id + "$orgadmin").ToList();
            if (allSubOrgs != null && allSubOrgs.Any())
            {
                //过滤掉子租户管理员
                roles = roles.Where(r => allSubOrgs.Any(o => r.IndexOf(o.Id) != -1) && !orgAdminIds.Any(id => id == r)).ToList();
            }

            // roles is a separate list, so writing into currentPermissions inside the loop does
            // not disturb the iteration.
            foreach (var role in roles)
            {
                currentPermissions[role] = Operations.None;
                adminSession.ChangePermission(document, role, Operations.None);
                if (draft != null)
                {
                    adminSession.ChangePermission(draft, role, Operations.None);
                }
                // The type list is matched case-sensitively, while "image" and "font" are prefix
                // matches. Because this runs after the clearing, Everyone ends with Execute even
                // when it was one of the roles cleared.
                if (new[] { "dsc", "smdsc", "theme", "geoJson", "dataset", "visual" }.Contains(document.Value.DocumentType) || document.Value.DocumentType.StartsWith("image") || document.Value.DocumentType.StartsWith("font"))
                {
                    if (productEdition == "ZH")
                    {
                        adminSession.ChangePermission(document, "Everyone", Operations.Execute);
                        if (draft != null)
                        {
                            adminSession.ChangePermission(draft, "Everyone", Operations.Execute);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each op string that parses as Operations, ignoring case, goes into that role's standard
        /// entry; any other string becomes a custom permission for documentId. Numeric strings also
        /// parse as Operations. Roles that end up with no standard ops are left out of the standard
        /// list. Example: ["Read", "Q"] gives a standard Read entry and a custom "Q" entry.
        /// </summary>
        public (List<AccessEntryDto> lstPermissions, List<DocumentCustomPermission> lstCustomPermissions) SplitPermissions(IList<AccessEntryStringDto> lstPermissions, string documentId = "")
        {
            var standardPermissions = new List<AccessEntryDto>();
            var customPermissions = new List<DocumentCustomPermission>();

            foreach (var ace in lstPermissions)
            {
                var standardAce = new AccessEntryDto
                {
                    Role = ace.Role,
                    Ops = new List<Operations>()
                };

                foreach (var op in ace.Ops)
                {
                    if (Enum.TryParse<Operations>(op, true, out var operation))
                    {
                        // Only one string that parses to exactly Read|Execute|Interact, such as
                        // the three names joined by commas, triggers the break below; three
                        // separate strings do not.
                        standardAce.Ops.Add(operation);
                        //构建权限结构时，如果设计者为当前角色赋予了完整的交互权限，则将所有的自定义权限排除
                        if (operation.Equals(Operations.Read | Operations.Execute | Operations.Interact))
                            break;
                    }
                    else
                    {
                        // documentId defaults to an empty string, so callers that pass nothing
                        // must fill it in later, as ChangeCustomPermission does.
                        customPermissions.Add(new DocumentCustomPermission { DocumentId = documentId, Role = ace.Role, Permission = op });
                    }
                }

                if (standardAce.Ops.Any())
                {
                    standardPermissions.Add(standardAce);
                }
            }

            return (standardPermissions, customPermissions);
        }

        /// <summary>
        /// ORs the Ops list into one mask. Aggregate without a seed throws on an empty list;
        /// SplitPermissions only returns entries with at least one op.
        /// </summary>
        internal static AccessControlEntry cbr(AccessEntryDto dto) => new AccessControlEntry()
        {
            Role = dto.Role,
            Operations = dto.Ops.Aggregate((oo, o) => oo | o)
        };
        /// <summary>
        /// 过滤不在自定义权限库中的权限
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="lstCustomPermissions"></param>
        /// <returns></returns>
        public List<DocumentCustomPermission> CheckCustomPermissions(ILicensedPlugins plugins, string documentType, List<DocumentCustomPermission> lstCustomPermissions)
        {
            // Looks through the document types of all licensed plugins for a key equal to
            // documentType (case-sensitive) and takes the first match. Permissions not declared
            // there are removed from the caller's list in place, and the same list is returned.
            // Matching ignores case, and kept entries are rewritten to the declared spelling.
            // Example: declared ["Export"] turns "EXPORT" into "Export". An unknown type removes
            // every entry.
            List<string> lstKnownCustomPrm = new List<string>();
            Plugins.DocumentType docType = plugins.SelectMany(p => p.DocumentTypes).Where(dt => dt.Key == documentType).FirstOrDefault();
            if (docType != null && docType.CustomPermissions != null)
                lstKnownCustomPrm = docType.CustomPermissions;
            for (int i = 0; i < lstCustomPermissions.Count; i++)
            {
                if (!lstKnownCustomPrm.Any(m => m.ToUpper() == lstCustomPermissions[i].Permission.ToUpper()))
                {
                    lstCustomPermissions.RemoveAt(i);
                    // Stepping back keeps the index on the element that shifted into the removed
                    // slot.
                    i--;
                }
                else
                    lstCustomPermissions[i].Permission = lstKnownCustomPrm.Where(m => m.ToUpper() == lstCustomPermissions[i].Permission.ToUpper()).FirstOrDefault();
            }
            return lstCustomPermissions;
        }

        /// <summary>
        /// 将历史记录格式化为ChangePermission方法需要的格式
        /// </summary>
        /// <param name="session"></param>
        /// <param name="revokes">key是权限结构中的role，value是具体的权限位</param>
        /// <param name="grants">同上</param>
        /// <param name="document"></param>
        public void AddAuditLog(IStorageSession session, IServiceProvider serviceProvider, IReadOnlyDictionary<string, Operations> grants, IReadOnlyDictionary<string, Operations> revokes, Envelope<Document> document)
        {
            // Takes id, title, type and version from the envelope; the entry is never flagged as a
            // draft.
            AddAuditLog(session, serviceProvider, grants, revokes, document.Id, document.Value.Title, document.Value.DocumentType, document.Version);
        }

        /// <summary>
        /// 将历史记录格式化为ChangePermission方法需要的格式
        /// </summary>
        /// <param name="session"></param>
        /// <param name="revokes">key是权限结构中的role，value是具体的权限位</param>
        /// <param name="grants">同上</param>
        public void AddAuditLog(IStorageSession session, IServiceProvider serviceProvider, IReadOnlyDictionary<string, Operations> grants, IReadOnlyDictionary<string, Operations> revokes, string documentId, string documentTitle, string documentType, int documentVersion, bool isDraft = false)
        {
            // Without a service provider no audit entry is written.
            if (serviceProvider == null)
            {
                return;
            }
            // Changes for this exact role key are left out of the description.
            var superUser = "$userrole$user_id_for_admin";
            var roles = new List<string>();
            if (grants != null)
            {
                grants.Keys.ToList().ForEach(role =>
                {
                    roles.Add(role);
                });
            }
            if (revokes != null)
            {
                revokes.Keys.ToList().ForEach(role =>
                {
                    roles.Add(role);
                });
            }
            // Maps each role key to a display name. Without a token, each key maps to itself.
            var dicRolesName = ReplaceOrgIdToNamePath(roles, _tokenCache.GetToken());
            StringBuilder sbDescription = new StringBuilder();
            void appendChange(string option, string key, Operations value)
            {
                if (key == superUser) return;
                // A role with no mapping is written as "role (key)".
                var roleName = dicRolesName.ContainsKey(key) ? dicRolesName[key] : "role (" + key + ")";
                // Example: granting Read to an unmapped key k adds the line "Grant role (k) [Read]
                // permission;".
                sbDescription.AppendLine($"{option} {roleName} [{value}] permission;");
            }
            foreach (var grant in grants)
            {
                appendChange("Grant", grant.Key, grant.Value);
            }

            foreach (var revoke in revokes)
            {
                appendChange("Revoke", revoke.Key, revoke.Value);
            }
            var descriptionStr = sbDescription.ToString();
            // The description is empty when there were no changes or when every change was for the
            // excluded role.
            if (string.IsNullOrEmpty(descriptionStr))
            {
                descriptionStr = "This operation did not cause permission changes.";
            }
            AuditLogService.AuditLogImpl.AddDocumentAuditLog(session, serviceProvider, "Change Permission",
               documentId,
               documentTitle,
               documentType,
               documentVersion + "",
               descriptionStr,
               isDraft
               );
        }

        /// <summary>
        /// Compares DocumentId, Role and Permission ordinally and case-sensitively. The hash of the
        /// concatenated fields is equal whenever Equals is true, as Except and Intersect require.
        /// </summary>
        private class CustomPermissionComparer : IEqualityComparer<DocumentCustomPermission>
        {
            public bool Equals(DocumentCustomPermission x, DocumentCustomPermission y)
            {
                return x.DocumentId == y.DocumentId && x.Role == y.Role && x.Permission == y.Permission;
            }

            public int GetHashCode(DocumentCustomPermission obj)
            {
                return (obj.DocumentId + obj.Role + obj.Permission).GetHashCode();
            }
        }

        /// <summary>
        /// 将角色Id格式化为namePath
        /// </summary>
        /// <param name="roles"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private Dictionary<string, string> ReplaceOrgIdToNamePath(List<string> roles, string token)
        {
            // With a token, the text before the first '$' in each key is taken as an organization
            // id, and the names are fetched in one call. Keys are then rewritten using the rules
            // below. Example: with "o" mapped to "A / B", "o$orgadmin" becomes "A / B /
            // Organization Administrator", "o$x" becomes "A / B / x", and "o" alone becomes
            // "organization (A / B) ". A key whose id is not returned keeps that bare id as its
            // display name.
            Dictionary<string, string> dicRolesInfo = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(token))
            {
                roles.ForEach(r =>
                {
                    dicRolesInfo.Add(r, r);
                });
                return dicRolesInfo;
            }
            foreach (var role in roles.Distinct())
            {
                if (!string.IsNullOrEmpty(role))
                {
                    // Because empty entries are removed, a key that starts with '$' takes its
                    // first non-empty segment.
                    var roleInfo = role.Split("$", StringSplitOptions.RemoveEmptyEntries);
                    if (roleInfo != null && roleInfo.Length > 0)
                    {
                        dicRolesInfo.Add(role, roleInfo[0]);
                    }
                }
            }
            var orgIdMapToName = dicRolesInfo.Values.ToList();
            // Ids are deduplicated again inside GetOrgNamePath before the request is built.
            var dicResults = GetOrgNamePath(orgIdMapToName, token);

            foreach (var role in dicRolesInfo)
            {
                foreach (var dr in dicResults)
                {
                    if (role.Value == dr.Key)
                    {
                        if (role.Key == dr.Key + "$orgadmin")
                        {
                            dicRolesInfo[role.Key] = dr.Value + " / Organization Administrator";
                            break;
                        }
                        else if (role.Key == dr.Key + "$orgapprover")
                        {
                            dicRolesInfo[role.Key] = dr.Value + " / Organization Approver";
                            break;
                        }
                        else if (role.Key.IndexOf(dr.Key + "$") >= 0)
                        {
                            dicRolesInfo[role.Key] = role.Key.Replace(dr.Key + "$", dr.Value + " / ");
                            break;
                        }
                        else if (role.Key.IndexOf(dr.Key ?? "") >= 0)
                        {
                            dicRolesInfo[role.Key] = role.Key.Replace(dr.Key ?? "", "organization (" + dr.Value + ") ");
                            break;
                        }
                    }
                }
            }
            return dicRolesInfo;
        }

        /// <summary>
        /// 回调认证服务器接口，查询组织Id的namePath
        /// </summary>
        /// <param name="orgIds"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetOrgNamePath(List<string> orgIds, string token)
        {
            // Sends one GET for all ids, comma-joined, with the token as the Authorization header
            // value, and blocks until the response arrives. Each organization's Path "/A/B"
            // becomes "A / B". A non-success status gives an empty result. Any exception,
            // including a duplicate id in the response, ends processing and returns the entries
            // gathered so far.
            var dicOrgNamePath = new Dictionary<string, string>();
            try
            {
                // A missing setting leaves a relative URL, and the resulting request failure is
                // absorbed by the catch below.
                var idServerUrl = _configuration["IdentityServer:Url"]?.TrimEnd('/');
                var requestMessage = new HttpRequestMessage(HttpMethod.Get, idServerUrl + "/api/v1/organizations/" + string.Join<string>(',', orgIds.Distinct()) + "/multiple");
                requestMessage.Headers.Add("Authorization", token ?? "");
                var responseMessage = _httpClient
                    .SendAsync(requestMessage).Result;
                if (responseMessage.IsSuccessStatusCode)
                {
                    var responseContent = responseMessage.Content.ReadAsStringAsync().Result;
                    var arrOrgs = JsonConvert.DeserializeObject<TenantBizModel[]>(responseContent);
                    if (arrOrgs != null)
                        foreach (var org in arrOrgs.Where(t => t != null && !string.IsNullOrEmpty(t.Path)))
                        {
                            var namePath = org.Path.Split('/', StringSplitOptions.RemoveEmptyEntries);
                            var newNamePath = string.Join(" / ", namePath);
                            dicOrgNamePath.Add(org.Id, newNamePath);
                        }
                }
            }
            catch
            {
            }
            return dicOrgNamePath;
        }
    }
}
