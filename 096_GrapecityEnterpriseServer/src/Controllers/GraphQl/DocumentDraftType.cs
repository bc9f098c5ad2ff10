/*
 * Exposes a stored document draft revision as a GraphQL object. Plain fields read the revision
 * wrapper or its draft value directly, and several resolvers fetch services from the query context
 * as they run. The heavier fields (effective_ops, security, revisions, references) register named
 * loaders on the request's DataLoader context. When many drafts appear in one query, each of those
 * fields then queues one key per draft and answers them all with a single storage or service call.
 * Those batch callbacks use the session and services captured by the resolver call that first
 * created the loader.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// The source is a Revision&lt;DocumentDraft&gt;: RefId, Version, Created/Modified and the
    /// author ids come from the revision, while title, type, flags and other content come from
    /// Source.Value.
    /// </summary>
    class DocumentDraftType : ObjectGraphType<Revision<DocumentDraft>>
    {
        public DocumentDraftType()
        {
            // The exposed id is RefId passed through DocumentDraft.AddPrefix, whereas contentUrl
            // and every loader key below use the raw RefId.
            Field<StringGraphType>("id", "Unique document identifier.", resolve: x => DocumentDraft.AddPrefix(x.Source.RefId));
            Field<StringGraphType>("type", "The type of the document.", resolve: x => x.Source.Value.DocumentType);
            Field<StringGraphType>("title", "The name (caption) of the document.", resolve: x => x.Source.Value.Title);
            Field<StringGraphType>("description", "The description information of the document.",
                resolve: x => x.Source.Value.Description);
            Field<StringGraphType>("ext", "The file extension of the document.", resolve: x => x.Source.Value.FileExt);

            // The user object is built from the id kept on the revision and the name kept on the
            // draft; no user lookup happens in this resolver.
            Field<UserType>("created_by", "Document author.", resolve: context => DbUser.MakeFakeUser(context.Source.CreatedBy, context.Source.Value.CreatorName));

            // Stored timestamps are passed through Utils.FixToLocalTime before being returned;
            // modified below does the same.
            Field<DateTimeGraphType>("created", "The date/time when document was created", resolve: context => Utils.FixToLocalTime(context.Source.Created));

            Field<UserType>("modified_by", "The user who changed the document.", resolve: context => DbUser.MakeFakeUser(context.Source.ModifiedBy, context.Source.Value.ModifierName));

            Field<DateTimeGraphType>("modified", "The date/time when document was last modified", resolve: context => Utils.FixToLocalTime(context.Source.Modified));

            Field<ListGraphType<StringGraphType>>("custom_permissions", "The custom permissions",
                resolve:
                context =>
                {
                    // Custom permissions come from the plugin document type whose Key equals the
                    // draft's DocumentType, not from the draft itself.
                    var licensedPlugins = context.GetQueryContext().Services.GetRequiredService<ILicensedPlugins>();
                    var document = context.Source.Value;
                    // All document types of all licensed plugins are flattened; if several share
                    // the key, the first one in enumeration order wins.
                    var docType = licensedPlugins.SelectMany(p => p.DocumentTypes.Where(dt => dt.Key == document.DocumentType)).FirstOrDefault();
                    // An unknown type or a type without custom permissions yields an empty list,
                    // so the field is never null.
                    if (docType == null || docType.CustomPermissions == null)
                    {
                        return new List<string>();
                    }
                    return docType.CustomPermissions;

                });

            Field<StringGraphType>("effective_ops", "The list of operations allowed on document draft",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var dataLoaderAccessor = queryContext.Services.GetService<IDataLoaderContextAccessor>();
                    // GetOrAdd by name means every draft in the request shares this loader, and
                    // the callback receives all queued RefIds at once.
                    var loader = dataLoaderAccessor.Context.GetOrAddBatchLoader<string, string>("Batch-fetch effective ops", (ids, token) =>
                    {
                        var idList = ids.ToList();
                        // Collection-level Create permission is checked once per batch and ORed
                        // into every document's operations. For example, a draft granting only
                        // Read, in a collection that allows Create, yields Read|Create before
                        // ToStringValue formats it.
                        var addCreatePermission = session.HasCollectionPermissions<DocumentDraft>(Operations.Create)
                            ? Operations.Create
                            : Operations.None;
                        var d = new Dictionary<string, string>();
                        // A single id uses the per-document query; several ids use one table query
                        // filtered by the id list, and its keys become the dictionary keys.
                        if (idList.Count == 1)
                        {
                            d.Add(idList.First(),
                                (session.GetEffectiveOperations<DocumentDraft>(idList.First()) | addCreatePermission).ToStringValue());
                        }
                        else
                        {
                            d = session.GetEffectiveOperationsTable<DocumentDraft>(env => idList.Contains(env.Id))
                                .ToDictionary(p => p.Key, p => (p.Value | addCreatePermission).ToStringValue());
                        }

                        // The work is synchronous, so the result is wrapped in a completed task.
                        return Task.FromResult<IDictionary<string, string>>(d);
                    });
                    // Only RefId is queued here; the batch runs when the executor dispatches
                    // pending loaders.
                    return loader.LoadAsync(context.Source.RefId);
                });

            Field<SecurityInfoType>("security", "Information on owner and access control lists for document.", resolve:
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var customPermissionService = queryContext.Services.GetService<IDocumentCustomPermissionsCRUDService>();
                    var dataLoaderAccessor = queryContext.Services.GetService<IDataLoaderContextAccessor>();
                    // Keys pair the draft id with its creator, so each descriptor can carry Owner
                    // without another lookup.
                    var loader = dataLoaderAccessor.Context.GetOrAddBatchLoader<(string id, string owner), SecurityDescriptor>("Batch-fetch security info", (tups, token) =>
                    {
                        // Ids are deduplicated so the same draft requested twice still counts as
                        // one and takes the single-document path.
                        var idList = tups.Select(t => t.id).Distinct().ToList();
                        if (idList.Count == 1)
                        {
                            // Custom permissions for the one document are fetched, and the
                            // projection still filters them by DocumentId, exactly like the batch
                            // branch.
                            var customPermsnList = customPermissionService.GetByDocumentId(session, idList.First());
                            // A one-entry dictionary is built first so the single case can reuse
                            // the same projection as the table case. Owner comes from the first
                            // tuple carrying that id. The Administrator role and per-user roles
                            // are dropped from the ACL, leaving only the other roles as
                            // AccessControlEntry items.
                            var single = new Dictionary<string, IReadOnlyDictionary<string, Operations>>
                                {
                                    {idList.First(), session.GetAclEntries<DocumentDraft>(idList.First()) }
                                }
                                .ToDictionary(p => (id: p.Key, owner: tups.First(t => t.id == p.Key).owner),
                                              p => new SecurityDescriptor
                                              {
                                                  Owner = tups.First(t => t.id == p.Key).owner,
                                                  Acl = p.Value
                                                        .Where(o => o.Key != GrapeCity.Enterprise.Storage.Facade.Roles.Administrator && !GrapeCity.Enterprise.Storage.Facade.Roles.IsUserRole(o.Key))
                                                        .Select(acl => new AccessControlEntry { Role = acl.Key, Operations = acl.Value }).ToList(),
                                                  customPermsn = customPermsnList.Where(dpl => dpl.DocumentId == p.Key).ToList()
                                              });
                            return Task.FromResult<IDictionary<(string id, string owner), SecurityDescriptor>>(single);
                        }
                        else
                        {
                            // One service call fetches custom permissions for all ids. Each
                            // descriptor then keeps only the entries whose DocumentId matches its
                            // key.
                            var customPermsnList = customPermissionService.GetByDocumentIds(session, idList);
                            var table = session.GetAclEntriesTable<DocumentDraft>(e => idList.Contains(e.Id))
                                .ToDictionary(p => (id: p.Key, owner: tups.First(t => t.id == p.Key).owner),
                                              p => new SecurityDescriptor
                                              {
                                                  Owner = tups.First(t => t.id == p.Key).owner,
                                                  Acl = p.Value
                                                        .Where(o => o.Key != GrapeCity.Enterprise.Storage.Facade.Roles.Administrator && !GrapeCity.Enterprise.Storage.Facade.Roles.IsUserRole(o.Key))
                                                        .Select(acl => new AccessControlEntry { Role = acl.Key, Operations = acl.Value }).ToList(),
                                                  customPermsn = customPermsnList.Where(dpl => dpl.DocumentId == p.Key).ToList()
                                              });
                            return Task.FromResult<IDictionary<(string id, string owner), SecurityDescriptor>>(table);
                        }
                    });
                    // The creator id is passed as the owner part of the key.
                    return loader.LoadAsync((context.Source.RefId, context.Source.CreatedBy));
                });

            Field<StringGraphType>("contentUrl", "Gets the url to download content of the recent version of the document",
                    resolve: context =>
                        {
                            // This URL carries only the RefId, with no version; revisionContentUrl
                            // below adds the version.
                            return "/api/documents/" + context.Source.RefId;
                        });

            Field<StringGraphType>("contenttype", "Gets the content type of the document draft",
                resolve:context =>
                {
                    var queryContext = context.GetQueryContext();
                    var document = context.Source.Value;

                    // A stored ContentType is returned as is; only an empty or null one falls back
                    // to the document type's defaults.
                    if (string.IsNullOrEmpty(document.ContentType))
                    {
                        var knownDocumentTypes = GraphqlImpl.GetKnownDocumentTypes(queryContext.Services);

                        var dt = knownDocumentTypes.FirstOrDefault(dt => dt.Key == document.DocumentType);
                        // The fallback is the first known content type of the matching document
                        // type, or "" when no type matches or none are listed.
                        return dt?.KnownContentTypes?.FirstOrDefault() ?? "";
                    }
                    
                    return document.ContentType;


                });

            Field<ListGraphType<DraftRevisionType>>(
                    "revisions",
                    "List of available revisions.",
                    resolve: context =>
                    {
                        // The session here is resolved from the service provider, not from
                        // queryContext.StorageSession as in the other loaders.
                        var session = context.GetQueryContext().Services.GetService<IStorageSession>();
                        var dataLoaderAccessor = context.GetQueryContext().Services.GetService<IDataLoaderContextAccessor>();

                        // A collection loader maps each draft id to all of its revisions, fetched
                        // for the whole batch by one table query.
                        var loader = dataLoaderAccessor.Context.GetOrAddCollectionBatchLoader<string, Revision<DocumentDraft>>("GetDocumentRevisions", (ids, cancelToken) =>
                        {
                            var docIds = ids.ToList();
                            var revisions = session.GetRevisionsTable<DocumentDraft>(env => docIds.Contains(env.Id));
                            return Task.FromResult(revisions);
                        });
                        // Revisions are returned newest first by Version; the null-conditional
                        // passes a null result through unchanged.
                        return loader.LoadAsync(context.Source.RefId)
                                     .Then(revisions => revisions?.OrderByDescending(d => d.Version));
                    });
            // Every object of this type is a draft, so the flag is constant.
            Field<BooleanGraphType>("isDraft", "Is document draft.", resolve: x => true);
            Field<BooleanGraphType>("isApproval", "Gets the draft status, check is it approval",
                    resolve: context =>
                    {
                        var queryContext = context.GetQueryContext();
                        var publishRequestService = queryContext.Services.GetService<IPublishRequestService>();
                        // Not batched: the publish request service is called once per draft
                        // resolved.
                        return publishRequestService.CheckIsApproval(context.Source.RefId);
                    });

            Field<IntGraphType>("revisionNo", "Document revision.", resolve: x => x.Source.Version);
            Field<StringGraphType>("revisionContentUrl", "Gets the url to download content of the exact version of the document",
                    resolve: context => $@"/api/documents/{new StorageDocumentId(context.Source.RefId, context.Source.Version)}");

            Field<NonNullGraphType<BooleanGraphType>>("isSystemReserved", "Whether the document is reserved for system use",
                resolve: x => x.Source.Value.IsSystemReserved.GetValueOrDefault(false));

            Field<NonNullGraphType<BooleanGraphType>>("hideOnMobile", "Whether the document is hide in mobile",
                resolve: s => s.Source.Value.HideOnMobile.GetValueOrDefault());

            // Null meta becomes an empty string; organizationId, organizationIdPath and thumbnail
            // below follow the same rule.
            Field<StringGraphType>("meta", "Meta", resolve: s => s.Source.Value.Meta ?? "");

            Field<NonNullGraphType<BooleanGraphType>>("hideInDocumentPortal", "hide certain documents in the Document Portal",
                resolve: s => s.Source.Value.HideInDocumentPortal.GetValueOrDefault());

            Field<NonNullGraphType<BooleanGraphType>>("IsResource", "Whether a document is a resource type",
                resolve: s => s.Source.Value.IsResource);
            Field<StringGraphType>("organizationId", "Read only. The organization id of the creator.", resolve: s => s.Source.Value.OrganizationId ?? "");
            Field<StringGraphType>("organizationIdPath", "Read only. The organization path of the creator.", resolve: s => s.Source.Value.OrganizationIdPath ?? "");
            Field<StringGraphType>("thumbnail", "The thumbnail of document.",
                 resolve: s => s.Source.Value.Thumbnail ?? "");

            Field<ListGraphType<DocumentRefType>>("references", arguments: new QueryArguments(
                    new QueryArgument<BooleanGraphType>
                    {
                        Name = "includeIndirectReference",
                        Description = "Whether include the document draft indirect reference.",
                        DefaultValue = false
                    }),
                    resolve: context =>
                    {
                        var queryContext = context.GetQueryContext();
                        var dataLoaderAccessor = queryContext.Services.GetService<IDataLoaderContextAccessor>();
                        var resolver = queryContext.Services.GetRequiredService<IDocumentRefResolver>();

                        // When the argument is omitted the result is false, matching the declared
                        // default.
                        var includeIndirectReference = context.GetArgument<bool>("includeIndirectReference", false);


                        // N+1 Queries Problem.
                        var loader = dataLoaderAccessor.Context.GetOrAddCollectionBatchLoader<(string, int), DocumentRefDescriptionExt>("Get document reference descriptions", (tups, token) =>
                        {
                            // The loader is keyed by (RefId, Version), so different revisions of
                            // one draft resolve separately. All queued pairs go to the resolver in
                            // one call, along with the indirect-reference flag read by the
                            // resolver call that created the loader.
                            var dict = resolver.Resolve(tups, includeIndirectReference, true);
                            return Task.FromResult(dict);
                        });
                        // Each draft queues its own id and revision number and receives the
                        // collection the resolver returned for that pair.
                        return loader.LoadAsync((context.Source.RefId, context.Source.Version));
                    });
        }
    }
}
