/*
 * Exposes a stored document envelope as a GraphQL object type. Simple fields read directly from
 * the envelope or its Document value. The heavier fields (effective operations, security,
 * revisions, tags, references, tasks, approval state and draft id) each register a named batch
 * loader in the request's data loader context, so the documents in one query are fetched together.
 * Each loader must return its results keyed by the exact id given to LoadAsync, which is why draft
 * ids lose their prefix before storage queries and get it back afterwards. Effective operations
 * pass through the private custom-permission helper, and task data passes through the static local
 * store policy fixups.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Scheduler.Schedule;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Grapecity.Enterprise.Server.Scheduler.Utilities;
using Grapecity.Enterprise.Server.Scheduler.Contracts;
using Newtonsoft.Json;
using Grapecity.Enterprise.Server.Scheduler.Delivery;
using Grapecity.Enterprise.Server.Scheduler.Execution;
using Grapecity.Enterprise.Server.Scheduler.GraphQl;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// Every field is registered in the constructor against an Envelope&lt;Document&gt; source, and
    /// the type also implements DocumentInterface.
    /// </summary>
    internal class DocumentType : ObjectGraphType<Envelope<Document>>
    {
        public DocumentType()
        {
            // The envelope id may carry the draft prefix that DocumentDraft.IsDraft tests for, so
            // the loaders below split or strip ids by that prefix.
            Field<StringGraphType>("id", "Unique document identifier.", resolve: x => x.Source.Id);
            Field<StringGraphType>("type", "The type of the document.", resolve: x => x.Source.Value.DocumentType);
            Field<StringGraphType>("title", "The name (caption) of the document.", resolve: x => x.Source.Value.Title);
            Field<StringGraphType>("description", "The description information of the document.", resolve: x => x.Source.Value.Description);
            // Trim removes dots at both ends, so a stored ".pdf" is returned as "pdf".
            Field<StringGraphType>("ext", "The file extension of the document.", resolve: x => x.Source.Value.FileExt.Trim('.'));
            // The user object is built from the key kept on the envelope and the name kept on the
            // document; the deleted_by and modified_by fields follow the same pattern.
            Field<UserType>(name: "created_by", "Document author.", resolve: context => DbUser.MakeFakeUser(context.Source.CreatedBy, context.Source.Value.CreatorName));
            Field<DateTimeGraphType>(name: "created", "The date/time when document was created", resolve: context => context.Source.Created.FixToLocalTime());
            Field<UserType>(name: "modified_by", "The user who changed the document.", resolve: context => DbUser.MakeFakeUser(context.Source.ModifiedBy, context.Source.Value.ModifierName));
            Field<DateTimeGraphType>(name: "modified", "The date/time when document was last modified", resolve: context => context.Source.Modified.FixToLocalTime());
            Field<UserType>(name: "deleted_by", "The user who deleted the document.", resolve: context => DbUser.MakeFakeUser(context.Source.DeletedBy, context.Source.Value.DeleterName));
            Field<DateTimeGraphType>(name: "deleted", "The date/time when document was deleted", resolve: context => context.Source.DeletedAt.FixToLocalTime());

            Field<ListGraphType<StringGraphType>>("custom_permissions",
                    "The custom permissions",
                    resolve: context =>
                  {
                      // The resolver searches every licensed plugin's document types and takes the
                      // first one whose Key equals this document's type.
                      var licensedPlugins = context.GetQueryContext().Services.GetRequiredService<ILicensedPlugins>();
                      var document = context.Source.Value;
                      var documentType = licensedPlugins
                        .SelectMany(p => p.DocumentTypes.Where(dt => dt.Key == document.DocumentType)).FirstOrDefault();
                      // An empty list is returned when no licensed plugin declares the type, or
                      // when the declared type has no custom permissions.
                      if (documentType == null || documentType.CustomPermissions == null)
                      {
                          return new List<string>();
                      }
                      else
                      {
                          return documentType.CustomPermissions;
                      }
                  });
            // Resolves through a batch loader, so every document in the query shares one call to
            // the fetch delegate below.
            Field<StringGraphType>("effective_ops",
                "The list of operations allowed on document",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var customPermissionService = queryContext.Services.GetService<IDocumentCustomPermissionsCRUDService>();
                    var licensedPlugins = queryContext.Services.GetRequiredService<ILicensedPlugins>();
                    // The loader is registered once per request under this name and then reused,
                    // so the session and services captured here come from the first resolution
                    // that created it.
                    var loader = queryContext.Services.GetService<IDataLoaderContextAccessor>().Context.GetOrAddBatchLoader<string, string>(
                     "Batch-fetch effective ops",
                     async (ids, token) =>
                     {
                         var idList = ids.ToList();
                         // The batch is split into draft ids and plain document ids, because each
                         // group is read from its own collection.
                         var draftIds = idList.Where(m => DocumentDraft.IsDraft(m, out _)).ToList();
                         idList = idList.Where(m => !DocumentDraft.IsDraft(m, out _)).ToList();
                         // Ids that never get an entry in this dictionary resolve to the loader's
                         // default, which is null for string.
                         var opsDict = new Dictionary<string, string>();
                         // A batch is split by kind: document ids and draft ids are handled
                         // separately.
                         if (idList.Any())
                         {
                             // If the session holds CreateInContainer on the Document collection,
                             // that flag is ORed into every document's operations; otherwise
                             // Operations.None leaves them unchanged.
                             var addCreatePermission = session.HasCollectionPermissions<Document>(Operations.CreateInContainer) ?
                                      Operations.CreateInContainer : Operations.None;
                             // More than one id is read through a single table query filtered by
                             // the id list; a lone id uses the per-item call below.
                             if (idList.Count > 1) /* Fetch in batch */
                             {
                                 opsDict = session.GetEffectiveOperationsTable<Document>(env => idList.Contains(env.Id))
                                     .ToDictionary(p => p.Key, p => (p.Value | addCreatePermission).ToStringValue());
                             }
                             else if (idList.Any() && !DocumentDraft.IsDraft(idList.First(), out _))  /* fetch single’s item */
                             {
                                 //GetEffectiveOperations(m.Id)由于无法处理null值，故此处需要进行验证。
                                 var ops = session.GetEffectiveOperations<Document>(idList.First());
                                 // The single-id result is wrapped in a one-entry dictionary so
                                 // that both branches feed the same custom-permission step.
                                 opsDict = new Dictionary<string, string> { { idList.First(), (ops | addCreatePermission).ToStringValue() } };
                             }
                             // Custom permissions are appended only for plain document ids; draft
                             // entries get collection and item operations only.
                             opsDict = AppendDocumentCustomPermissions(session, customPermissionService, licensedPlugins, idList, opsDict);
                         }
                         if (draftIds.Any())
                         {
                             // Draft ids are stripped of their prefix for the storage query, and
                             // the results are re-keyed with AddPrefix below so they match the ids
                             // that were queued.
                             idList = draftIds.Select(m => DocumentDraft.ParseId(m)).ToList();
                             // The CreateInContainer check is repeated against the DocumentDraft
                             // collection, because draft rights are held separately from document
                             // rights.
                             var addCreatePermissionDraft = session.HasCollectionPermissions<DocumentDraft>(Operations.CreateInContainer) ?
                                      Operations.CreateInContainer : Operations.None;

                             var opsDictDraft = session.GetEffectiveOperationsTable<DocumentDraft>(env => idList.Contains(env.Id))
                                 .ToDictionary(p => p.Key, p => (p.Value | addCreatePermissionDraft).ToStringValue());

                             // Each re-prefixed draft key is added to the shared dictionary;
                             // Dictionary.Add throws if the same key is already present.
                             opsDictDraft.Keys.ToList().ForEach(m => opsDict.Add(DocumentDraft.AddPrefix(m), opsDictDraft[m]));
                         }


                         return opsDict;

                     });
                    // LoadAsync only queues the id; the delegate runs once with all ids queued
                    // during this execution step.
                    return loader.LoadAsync(context.Source.Id);
                });
            // Security info is batched on the pair of document id and creator key, and the creator
            // key becomes the descriptor's Owner.
            Field<SecurityInfoType>("security",
                "Information on owner and access control lists for document.",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var customPermissionService = queryContext.Services.GetService<IDocumentCustomPermissionsCRUDService>();
                    var loader = queryContext.Services.GetService<IDataLoaderContextAccessor>().Context.GetOrAddBatchLoader<(string, string), SecurityDescriptor>(
                        "Batch-fetch security info",
                        async (tups, token) =>
                        {
                            // Duplicate ids are collapsed first, so a document that appears twice
                            // in a query is looked up only once.
                            var idList = tups.Select(t => t.Item1).Distinct().ToList();
                            // When any id in the batch is a draft, every id in the list is passed
                            // through ParseId.
                            var isDraft = idList.Any(m => DocumentDraft.IsDraft(m, out _));
                            if (isDraft)
                            {
                                idList = idList.Select(m => DocumentDraft.ParseId(m)).ToList();
                            }
                            Dictionary<(string, string), SecurityDescriptor> dic;
                            // With a single distinct id, its ACL is read from the draft or the
                            // document collection depending on isDraft, and the result key gets
                            // the prefix back when needed.
                            if (idList.Count == 1)
                            {
                                var id = idList.First();
                                var customPermissions = customPermissionService.GetByDocumentIds(session, idList);
                                var aclEntries = isDraft ? session.GetAclEntries<DocumentDraft>(id) : session.GetAclEntries<Document>(id);
                                dic = new Dictionary<(string, string), SecurityDescriptor>
                                {
                                    // The ACL shown leaves out the "Administrator" entry and
                                    // entries for which Roles.IsUserRole is true, so only the
                                    // other role entries are listed.
                                    [((isDraft ? DocumentDraft.AddPrefix(id) : id), tups.First().Item2)] = new SecurityDescriptor
                                    {
                                        Owner = tups.First().Item2,
                                        Acl = aclEntries.Where(o => o.Key != "Administrator" && !Roles.IsUserRole(o.Key))
                                            .Select(acl => new AccessControlEntry { Role = acl.Key, Operations = acl.Value }).ToList(),
                                        customPermsn = customPermissions.Where(dpl => dpl.DocumentId == id).ToList()
                                    }
                                };
                            }
                            else
                            {
                                // With several ids, draft ids and plain ids are separated again
                                // from the original tuples, so a mixed batch reads both ACL
                                // tables.
                                var draftIds = tups.Select(t => t.Item1).Where(m => DocumentDraft.IsDraft(m, out _)).Select(m => DocumentDraft.ParseId(m)).ToList();
                                var docIds = tups.Select(t => t.Item1).Where(m => !DocumentDraft.IsDraft(m, out _)).ToList();
                                var customPermissions = customPermissionService.GetByDocumentIds(session, idList);
                                // Draft rows carry the prefixed Id, which is used as the result
                                // key, and the bare Key, which is used to match custom permissions
                                // by DocumentId.
                                var aclEntries = session.GetAclEntriesTable<DocumentDraft>(e => draftIds.Contains(e.Id))
                                    .Select(p => (Id: DocumentDraft.AddPrefix(p.Key), Key: p.Key, Value: p.Value))
                                    .Concat(session.GetAclEntriesTable<Document>(e => docIds.Contains(e.Id))
                                    .Select(p => (Id: p.Key, Key: p.Key, Value: p.Value)));
                                // Owner is taken from the first queued tuple with the same id.
                                // ToDictionary throws if two ACL rows produce the same key.
                                dic = aclEntries.ToDictionary(
                                    p => (p.Id, tups.First(t => t.Item1 == p.Id).Item2),
                                        p => new SecurityDescriptor
                                        {
                                            Owner = tups.First(t => t.Item1 == p.Id).Item2,
                                            Acl = p.Value.Where(o => o.Key != "Administrator" && !Roles.IsUserRole(o.Key))
                                                .Select(acl => new AccessControlEntry { Role = acl.Key, Operations = acl.Value }).ToList(),
                                            customPermsn = customPermissions.Where(dpl => dpl.DocumentId == p.Key).ToList()
                                        }
                                    );
                            }

                            return dic;
                        });
                    // The creator key is part of the loader key, so the same id queued with a
                    // different creator would be a separate entry.
                    return loader.LoadAsync((context.Source.Id, context.Source.CreatedBy));
                });
            // Both content url fields return the same latest-version path; for example, id "abc"
            // gives "/api/documents/abc".
            Field<StringGraphType>("contenturl", "DO NOT USE THIS, see 'contentUrl' instead", resolve: context => "/api/documents/" + context.Source.Id);
            Field<StringGraphType>("contentUrl", "Gets the url to download content of the recent version of the document",
                resolve: context => "/api/documents/" + context.Source.Id);
            Field<StringGraphType>("filename", "Gets the url to download content of the recent version of the document",
                resolve: context =>
                {
                    var document = context.Source.Value;
                    string ext = document.FileExt;
                    if (string.IsNullOrEmpty(document.ContentType))
                    {
                        var queryContext = context.GetQueryContext();
                        var knownTypes = GraphqlImpl.GetKnownDocumentTypes(queryContext.Services);
                        var documentType = knownTypes.FirstOrDefault(dt => dt.Key == document.DocumentType);
                        ext = documentType?.KnownFileTypes?.FirstOrDefault() ?? "";
                    }

                    return document.MakeFileName();
                });
            // The stored ContentType wins. When it is empty, the first known content type for the
            // matching document type is used, or "" if there is none.
            Field<StringGraphType>("contenttype", "Gets the content type of the document",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var document = context.Source.Value;
                    if (string.IsNullOrEmpty(document.ContentType))
                    {
                        var knownTypes = GraphqlImpl.GetKnownDocumentTypes(queryContext.Services);
                        var documentType = knownTypes.FirstOrDefault(dt => dt.Key == document.DocumentType);
                        return documentType?.KnownContentTypes?.FirstOrDefault() ?? "";
                    }
                    else
                    {
                        return document.ContentType;
                    }
                });
            // Revisions come from a collection batch loader that returns a lookup from document id
            // to its revisions.
            Field<ListGraphType<RevisionType>>("revisions", "List of available revisions.",

       resolve: context =>
       {
           var queryContext = context.GetQueryContext();
           var dbSession = queryContext.Services.GetService<IStorageSession>();
           var loader = queryContext.Services.GetService<IDataLoaderContextAccessor>().Context
               .GetOrAddCollectionBatchLoader<string, Revision<Document>>("GetDocumentRevisions",
               async (ids, cancelToken) =>
               {
                   var docIds = ids.ToList();
                   // Document revisions are queried first. The draft collection is tried only when
                   // this result is null, empty or has no key among the requested ids.
                   var result = dbSession.GetRevisionsTable<Document>(env => docIds.Contains(env.Id));
                   if (result != null && result.Count > 0 && result.Any(m => docIds.Contains(m.Key)))
                   {
                       return result;
                   }
                   else
                   {
                       var result2 = dbSession.GetRevisionsTable<DocumentDraft>(env => docIds.Contains(env.Id));
                       if (result2 == null || result2.Count <= 0 || !result2.Any(m => docIds.Contains(m.Key)))
                       {
                           // When the draft collection has nothing either, the document query
                           // result is returned as it is.
                           return result;
                       }
                       else
                       {
                           // Each draft revision is copied into a new Revision<Document> by
                           // matching property names through reflection; a property with no
                           // same-named counterpart is set to null.
                           var proColList = typeof(Revision<DocumentDraft>).GetProperties().ToList();
                           var list = new List<Revision<Document>>();
                           foreach (var draftGroup in result2)
                           {
                               foreach (var doc in draftGroup.AsQueryable())
                               {
                                   Revision<Document> docRevision = new Revision<Document>();

                                   foreach (var prop in docRevision.GetType().GetProperties())
                                   {
                                       object proVal = proColList.FirstOrDefault(m => m.Name == prop.Name)?.GetValue(doc);
                                       prop.SetValue(docRevision, proVal);
                                   }

                                   list.Add(docRevision);
                               }
                           }

                           // The copied revisions are grouped by RefId, which has to equal the
                           // bare id passed to LoadAsync for the lookup to match.
                           return list.ToLookup(m => m.RefId);
                       }
                   }
               });
           // The id is passed through ParseId so that drafts and documents are both looked up by
           // their bare id. The revisions are then ordered newest version first, and the
           // null-conditional operator skips a missing result.
           return loader.LoadAsync(DocumentDraft.ParseId(context.Source.Id)).Then(revisions => revisions?.OrderByDescending(d => d.Version));
       });
            // Tags are batched per document and filtered by the current user's key and
            // organization, which are captured before the loader is created.
            Field<ListGraphType<TagType>>("tags", "List of tags for the document",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var userKey = session.CurrentUser.Key;
                    var organizationId = session.CurrentUser.GetOrganizationId();

                    var loader = queryContext.Services.GetService<IDataLoaderContextAccessor>().Context
                        .GetOrAddCollectionBatchLoader<string, Envelope<Tag>>("Get document tags",
                            (ids, token) =>
                            {
                                // Because && binds tighter than ||, three kinds of tag pass:
                                // shared tags that are neither favorites nor personal; personal
                                // tags created by this user; and favorites created by this user.
                                // The first two kinds also require the tag's organization to be
                                // null or the user's organization, but favorites have no
                                // organization check.
                                var data =
                                    from documentTag in
                                        session.Query<DocumentTag>().Where(dt => ids.Contains(dt.Value.DocumentId))
                                    join tag in session.Query<Tag>() on
                                        documentTag.Value.TagId equals tag.Id
                                    where
                                        // Favorites tags are private to the owner only
                                        !tag.Value.IsFavorites && !tag.Value.IsPersonal &&
                                            (tag.Value.OrganizationId == null || tag.Value.OrganizationId == organizationId) ||
                                            tag.Value.IsPersonal && tag.CreatedBy == userKey &&
                                            (tag.Value.OrganizationId == null || tag.Value.OrganizationId == organizationId)
                                            || tag.Value.IsFavorites && tag.CreatedBy == userKey
                                    select new
                                    {
                                        DocumentId = documentTag.Value.DocumentId,
                                        tag = tag
                                    };
                                // ToLookup groups the matching tags by document id, so a document
                                // with no visible tags gets an empty list rather than null.
                                var result = data.ToLookup(info => info.DocumentId, info => info.tag);
                                return Task.FromResult(result);
                            });
                    return loader.LoadAsync(context.Source.Id);
                });

            // References are batched on the pair of document id and version, and the optional
            // argument defaults to false.
            Field<ListGraphType<DocumentRefType>>(name: "references", null,
                arguments: new QueryArguments(new QueryArgument<BooleanGraphType>
                {
                    Name = "includeIndirectReference",
                    Description = "Whether include the document indirect reference.",
                    DefaultValue = false

                }),
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var loader = queryContext.Services.GetService<IDataLoaderContextAccessor>();
                    var resolver = queryContext.Services.GetRequiredService<IDocumentRefResolver>();
                    var storageSessionFactory = queryContext.Services.GetService<GrapeCity.Enterprise.Storage.Facade.IStorageSessionFactory>();

                    var includeIndirectReference = context.GetArgument<bool>(name: "includeIndirectReference");
                    // Since the loader is registered once per request under this name, the
                    // captured includeIndirectReference value comes from the resolution that first
                    // created it and applies to the whole batch.
                    var refLoader = loader.Context.GetOrAddCollectionBatchLoader<(string, int), DocumentRefDescriptionExt>("Get document reference descriptions",
                        (tups, token) =>
                        {
                            var lookup = resolver.Resolve(tups, includeIndirectReference, false);
                            return Task.FromResult(lookup);
                        });
                    return refLoader.LoadAsync((context.Source.Id, context.Source.Version));
                });
            // The revision number is the envelope's Version, which is the same value used in the
            // references key and in the exact-version url.
            Field<IntGraphType>("revisionNo", "Document revision.",
                resolve: x => x.Source.Version);
            Field<StringGraphType>("revisionContentUrl", "Gets the url to download content of the exact version of the document",
                resolve: context => $"/api/documents/{new StorageDocumentId(context.Source.Id, context.Source.Version)}");

            Field<ListGraphType<DocumentTaskType>>("tasks",
                resolve: context =>
                {
                    // This resolver fails with InvalidOperationException when TaskExecutionService
                    // is not registered, before any loader is created.
                    var queryContext = context.GetQueryContext();
                    var executionService =
                        queryContext.Services.GetService(typeof(TaskExecutionService)) as TaskExecutionService;
                    if (executionService is null)
                    {
                        throw new InvalidOperationException("Failed to obtain execution service!");
                    }
                    var dbSession = queryContext.StorageSession;
                    var loader = queryContext.Services.GetService<IDataLoaderContextAccessor>().Context
                        .GetOrAddCollectionBatchLoader<string, DocumentTaskDTO>("Batch-fetch tasks",
                            async (ids, token) =>
                            {
                                var docIdList = ids.ToList();
                                // Scheduled tasks for all queued documents are read in one call,
                                // and their histories are then read in one call keyed by task id.
                                var tasks = dbSession.GetScheduledTasks(docIdList).ToList();
                                var taskIds = tasks.Select(task => task.Id).ToList();
                                // Looking up a task with no history in this lookup yields an empty
                                // sequence, so History is never null.
                                var histories = dbSession.GetTaskHistories(taskIds).ToLookup(a => a.TaskId, a => a.Value.GetData());
                                return tasks.ToLookup(task => task.DocumentId, task =>
                                {
                                    var taskData = task.Value.GetData();
                                    // The null-conditional chain yields nulls when the task has no
                                    // trigger or pattern, and these nulls are passed on to
                                    // GetNextRunTime.
                                    var triggerPatternFirstDefault = taskData?.Trigger?.Pattern?.Patterns?.FirstOrDefault();
                                    var startDate = taskData?.Trigger?.Pattern?.StartDate;
                                    var timezoneid = taskData?.Trigger?.Pattern?.TimeZoneId;

                                    // The next run time is awaited synchronously for each task. An
                                    // empty or missing time zone id falls back to the server's
                                    // local time zone id.
                                    var nextRunTime = executionService.GetNextRunTime(task.Id, triggerPatternFirstDefault, startDate, string.IsNullOrEmpty(timezoneid) ? TimeZoneInfo.Local.Id : timezoneid).Result;
                                    return new DocumentTaskDTO
                                    {
                                        Id = task.Id,
                                        NextRunTime = nextRunTime,
                                        TaskInfo = AddLocalStorePolicyTime(taskData),
                                        History = histories[task.Id]
                                    };
                                });
                            });
                    return loader.LoadAsync(context.Source.Id);
                });

            // These non-null boolean fields turn a missing stored value into false, and the string
            // fields below turn null into "".
            Field<NonNullGraphType<BooleanGraphType>>(name: "isSystemReserved", "Whether the document is reserved for system use", resolve: x => x.Source.Value.IsSystemReserved.GetValueOrDefault(false));
            Field<NonNullGraphType<BooleanGraphType>>(name: "hideOnMobile", "Whether the document is hide in mobile", resolve: s => s.Source.Value.HideOnMobile.GetValueOrDefault());
            Field<StringGraphType>(name: "meta", "Meta", resolve: s => s.Source.Value.Meta ?? "");
            Field<NonNullGraphType<BooleanGraphType>>(name: "hideInDocumentPortal", "hide certain documents in the Document Portal", resolve: s => s.Source.Value.HideInDocumentPortal.GetValueOrDefault());
            Field<NonNullGraphType<BooleanGraphType>>(name: "IsResource", "Whether a document is a resource type", resolve: s => s.Source.Value.IsResource);
            Field<StringGraphType>(name: "organizationId", "Read only. The organization id of the creator.", resolve: s => s.Source.Value.OrganizationId ?? "");
            Field<StringGraphType>(name: "organizationIdPath", "Read only. The organization path of the creator.", resolve: s => s.Source.Value.OrganizationIdPath ?? "");
            Field<StringGraphType>(name: "thumbnail", "The thumbnail of document.", resolve: s => s.Source.Value.Thumbnail ?? "");
            // Approval state is batched, and the whole id list is handed to the publish request
            // service, which accepts document ids as well as draft ids.
            Field<BooleanGraphType>("isApproval", "Gets the draft`s status about this document, check is it approval",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var publishRequestService = queryContext.Services.GetService<IPublishRequestService>();
                    var loader = queryContext.Services.GetService<IDataLoaderContextAccessor>().Context.GetOrAddBatchLoader<string, bool>("Get document draft publish request is in approval",
                           (tups, token) =>
                           {
                               var result = publishRequestService.CheckIsApprovalByDocumentOrDraftIds(tups);
                               return Task.FromResult(result);
                           });
                    return (loader.LoadAsync(context.Source.Id));
                });
            // Resolves the draft linked to a document through DocumentToDraftRef, returning the
            // draft id with its prefix.
            Field<StringGraphType>("draftId", "Unique document draft identifier.",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var loader = queryContext.Services.GetService<IDataLoaderContextAccessor>().Context
                        .GetOrAddBatchLoader<string, string>("Get document draft id",
                            (ids, token) =>
                            {
                                var dicIds = new Dictionary<string, string>();
                                // Every queued id is first mapped to "", so a document with no
                                // draft resolves to an empty string rather than null.
                                ids.ToList().ForEach(id => dicIds[id] = "");

                                (session.Query<Document>().Where(d => ids.Contains(d.Id))
                               .Join(session.Query<DocumentToDraftRef>(), doc => doc.Id, dtd => dtd.Value.DocumentId, (doc, dtd) => new
                               {
                                   DocumentId = dtd.Value.DocumentId,
                                   DraftId = (dtd.Value.DraftId == null ? "" : DocumentDraft.AddPrefix(dtd.Value.DraftId))
                               })).ToList().ForEach(m =>
                               {
                                   // A link with a null DraftId also writes "". If a document has
                                   // several links, the last one enumerated wins.
                                   dicIds[m.DocumentId] = m.DraftId;
                               });
                                return Task.FromResult(dicIds as IDictionary<string, string>);
                            }
                                 );

                    return loader.LoadAsync(context.Source.Id);
                });
            Interface<DocumentInterface>();
        }

        /// <summary>
        /// Appends custom permission names to each comma-separated operations string in opsDict.
        /// Plugin-declared permissions for the document type are used when the user passes
        /// CheckCanAppend; otherwise the permissions granted to the user's roles are used. Returns
        /// the same dictionary, changed in place.
        /// </summary>
        private Dictionary<string, string> AppendDocumentCustomPermissions(IStorageSession session, IDocumentCustomPermissionsCRUDService customPermissionService, ILicensedPlugins licensedPlugins, List<string> documentIdList, Dictionary<string, string> opsDict)
        {
            var docInfo = session.Fetch<Document>(documentIdList);
            // Each fetched document maps to its type, organization path and creator, which are the
            // three inputs to the checks below.
            var docTypes = docInfo.ToDictionary(p => p.Id, p => (DocumentType: p.Value.DocumentType, OraganizationIdPath: p.Value.OrganizationIdPath, CreateBy: p.CreatedBy));
            if (docTypes == null || !docTypes.Any()) return opsDict;
            // Type keys must be unique across licensed plugins, because ToDictionary throws on a
            // duplicate key.
            var allDocTypes = licensedPlugins
                    .SelectMany(p => p.DocumentTypes.Where(dt => docTypes.Values.Any(v => v.DocumentType == dt.Key)))
                    .ToDictionary(d => d.Key, d => d.CustomPermissions);
            // Role-based permissions are fetched only for the current user's roles, and a null
            // result becomes an empty list.
            var customPermissions = customPermissionService.GetByDocumentIdsAndRoles(session, documentIdList, session.CurrentUser.Roles.ToList()) ?? new List<DocumentCustomPermission>() { };
            var permDict = customPermissions.GroupBy(m => m.DocumentId).ToDictionary(k => k.Key, v => v.Select(s => s.Permission).ToList());

            // The loop goes over a copy of the keys, because values are reassigned inside it.
            foreach (var dicKey in opsDict.Keys.ToArray())
            {
                // Every key in opsDict must be one of the fetched documents; otherwise this
                // indexer throws KeyNotFoundException.
                var docType = docTypes[dicKey];
                if (CheckCanAppend(docType.OraganizationIdPath, docType.CreateBy, opsDict[dicKey]) && allDocTypes.Keys.Contains(docType.DocumentType) && allDocTypes[docType.DocumentType] != null && allDocTypes[docType.DocumentType].Any())
                {
                    var docCustomRights = allDocTypes[docType.DocumentType];
                    if (docCustomRights != null)
                    {
                        // For example, an entry "a" whose type declares custom permissions p1 and
                        // p2 becomes "a,p1,p2".
                        opsDict[dicKey] += "," + string.Join(',', docCustomRights);
                    }
                }
                else if (permDict.Keys.Contains(dicKey) && permDict[dicKey].Any())
                {
                    // This branch runs only when the plugin branch is not taken, so plugin and
                    // role permissions are never appended together.
                    opsDict[dicKey] += "," + string.Join(',', permDict[dicKey]);
                }

                opsDict[dicKey].Distinct(); ;
            }

            return opsDict;
            // Grants the append when the user created the document, is a super user, already holds
            // Administrator in ops, or holds the org-admin role for any organization on the
            // document's path.
            bool CheckCanAppend(string organizationIdPath, string createdBy, string ops)
            {
                if (createdBy.Equals(session.CurrentUser.Key) || session.CurrentUser.IsSuperUser())
                {
                    return true;
                }
                // This is a substring test on the operations string against the name of
                // Operations.Administrator.
                if (ops.Contains(Operations.Administrator.ToString())) { return true; }
                if (organizationIdPath == null || string.IsNullOrEmpty(organizationIdPath.Trim()))
                {
                    return false;
                }
                // For example, the path "/o1/o2/" yields "o1$orgadmin" and "o2$orgadmin", and any
                // matching role on the user passes.
                var orgAdminPaths = organizationIdPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(id => $"{id}$orgadmin").ToList();
                return session.CurrentUser.Roles.Any(r => orgAdminPaths.Contains(r));
            }
        }

        /// <summary>
        /// Normalizes one local store policy in place; a null policy is ignored.
        /// </summary>
        internal static void FixupLocalStorePolicy(LocalStorePolicyDTO storePolicy)
        {
            if (storePolicy is null)
            {
                return;
            }

            // Only a policy with a value but no Unit is converted, so a policy already fixed is
            // left alone on later calls; for example, 172800 becomes 2 with Unit set to Day.
            if (storePolicy.DeleteAfter.HasValue && storePolicy.Unit == null)
            {
                // Old entities stored DeleteAfter value in seconds, so convert it to days.
                // Note, this modifies the input object
                storePolicy.Unit = DeleteAfterUnit.Day;
                storePolicy.DeleteAfter = storePolicy.DeleteAfter / 60 / 60 / 24; // Convert back to days
            }
        }

        /// <summary>
        /// Sanitize data to a known format
        /// </summary>
        /// <remarks>
        /// Note that the input object is modified in-place and then returned
        /// </remarks>
        internal static ScheduledTaskInfoDTO AddLocalStorePolicyTime(ScheduledTaskInfoDTO taskInfo)
        {
            // Two policy locations are normalized: the email link's local store and the direct
            // local store. Any missing link in the chain passes null, which the fixup ignores.
            FixupLocalStorePolicy(taskInfo?.DeployTo?.EmailLink?.LocalStore?.StorePolicy);
            FixupLocalStorePolicy(taskInfo?.DeployTo?.LocalStore?.StorePolicy);

            return taskInfo;
        }
    }
}
