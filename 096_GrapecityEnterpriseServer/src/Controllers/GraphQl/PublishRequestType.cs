/*
 * Defines the GraphQL object type for a stored publish request envelope, mapping its fields to
 * GraphQL fields. Plain fields read straight from the envelope or its value, and user fields are
 * built from stored id and name pairs. Three fields (effective_ops, draft and documentId) look up
 * data about the request's draft through named batch loaders from the query's DataLoader context.
 * Each of these resolvers queues its DraftId as a key, so one storage query per loader serves
 * every publish request in the same GraphQL query.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.GraphQL;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// The source of every resolver is the envelope, so Id, CreatedBy, Created, ModifiedBy and
    /// Modified come from the envelope, while everything else comes from its Value.
    /// </summary>
    class PublishRequestType : global::GraphQL.Types.ObjectGraphType<GrapeCity.Enterprise.Storage.Facade.Envelope<Grapecity.Enterprise.Server.Storage.PublishRequest>>
    {
        public PublishRequestType()
        {
            this.Field<StringGraphType>("id", "Unique publish request identifier.",
                resolve: x => x.Source.Id);
            this.Field<StringGraphType>("title", "The title of the publish request.",
                resolve: x => x.Source.Value.Title);
            this.Field<StringGraphType>("draftId", "The commit of the publish request.",
                resolve: x => Grapecity.Enterprise.Server.Storage.DocumentDraft.AddPrefix(x.Source.Value.DraftId));
            this.Field<IntGraphType>("status", "The commit of the publish request.",
                resolve: x => (int)x.Source.Value.Status);
            this.Field<StringGraphType>("docType", "The commit of the publish request.",
                resolve: x => x.Source.Value.DraftType);
            this.Field<StringGraphType>("commit", "The commit of the publish request.",
                resolve: x => x.Source.Value.Commit);

            this.Field<UserType>("approved_by", "Publish request author.",
                resolve: context => DbUser.MakeFakeUser(context.Source.Value.ApproveBy, context.Source.Value.ApproveByName));

            this.Field<DateTimeGraphType>("approved", "The date/time when publish request was approved.",
                resolve: context => Utils.FixToLocalTime(context.Source.Value.Approved));

            this.Field<UserType>("created_by", "Publish request author.",
                resolve: context => DbUser.MakeFakeUser(context.Source.CreatedBy, context.Source.Value.CreaterName));

            this.Field<DateTimeGraphType>("created", "The date/time when publish request was created.",
                resolve: context => Utils.FixToLocalTime(context.Source.Created));

            this.Field<UserType>("modified_by", "The user who changed the publish request.",
                resolve: context => DbUser.MakeFakeUser(context.Source.ModifiedBy, context.Source.Value.ModifierName));

            this.Field<DateTimeGraphType>("modified", "The date/time when publish request was last modified.",
                resolve: context => Utils.FixToLocalTime(context.Source.Modified));

            // Effective operations on document draft
            this.Field<StringGraphType>("effective_ops", "The list of operations allowed on document draft",
                resolve: context =>
                {
                    // The storage session and the loader context both come from the per-query
                    // context, so the batch runs with the current query's session.
                    var session = context.GetQueryContext().StorageSession;
                    var accessor = context.GetQueryContext().Services.GetService<IDataLoaderContextAccessor>();

                    // Batch fetch the effective operations
                    var loader = accessor.Context.GetOrAddBatchLoader<string, string>("Batch-fetch effective ops", async (ids, token) =>
                    {
                        var idList = ids.ToList();

                        // Add create permission if applicable
                        Operations addCreatePermission = session.HasCollectionPermissions<DocumentDraft>(Operations.Create) ? Operations.Create : 0;
                        // Query effective ops for each documentDraft
                        var result = session.GetEffectiveOperationsTable<DocumentDraft>(env => idList.Contains(env.Id))
                            .ToDictionary(p => p.Key, p => (p.Value | addCreatePermission).ToStringValue());

                        // The lookup runs synchronously; Task.FromResult only fits the result to
                        // the async delegate the loader expects.
                        return await Task.FromResult(result);
                    });

                    // Load effective operations from the data loader
                    return loader.LoadAsync(context.Source.Value.DraftId);
                }
                );

            // A smart association that includes revision data for the draft of a publish request
            this.Field<DocumentDraftType>("draft", "The draft info about this publish request info.",
                resolve: context =>
                {
                    var session = context.GetQueryContext().StorageSession;
                    var accessor = context.GetQueryContext().Services.GetService<IDataLoaderContextAccessor>();

                    // Batch fetch the draft revision
                    var loader = accessor.Context.GetOrAddBatchLoader<string, Revision<DocumentDraft>>("Batch-fetch draft ops", async (ids, token) =>
                    {
                        var idList = ids.ToList();
                        var dbset = session.Query<DocumentDraft>();
                        var dbsetRevision = session.QueryRevision<DocumentDraft>();

                        // Joining on both Id and Version keeps only the revision whose version
                        // equals the draft's current version. The result is keyed by RefId, which
                        // is the draft id used as the loader key.
                        var result = dbset
                        .Join(dbsetRevision, doc => new { doc.Id, doc.Version }, rev => new { Id = rev.RefId, rev.Version }, (doc, rev) => new { doc, rev })
                        .Where(pair => idList.Contains(pair.rev.RefId))
                        .Select(pair => pair.rev).ToDictionary(p => p.RefId, p => p);

                        return await Task.FromResult(result);
                    });

                    // Load draft revision from the data loader
                    return loader.LoadAsync(context.Source.Value.DraftId);
                }
                );

            // The id of the document the draft belongs to
            this.Field<StringGraphType>("documentId", "The document id of the draft",
                resolve: context =>
                {
                    var session = context.GetQueryContext().StorageSession;
                    var accessor = context.GetQueryContext().Services.GetService<IDataLoaderContextAccessor>();

                    // Batch fetch the document ids
                    var loader = accessor.Context.GetOrAddBatchLoader<string, string>("Get document id", async (ids, token) =>
                    {
                        Dictionary<string, string> dicIds = new Dictionary<string, string>();
                        // Every requested draft id is filled in first with an empty string, so a
                        // draft with no matching document reference resolves to an empty string.
                        ids.ToList().ForEach(id =>
                        {
                            dicIds[id] = "";
                        });
                        var dbset = session.Query<Document>();
                        // Only references whose DraftId is in the current batch are joined. The
                        // join with Document keeps only references whose DocumentId points to an
                        // existing document.
                        var dbsetDraftRef = session.Query<DocumentToDraftRef>().Where(d => ids.Contains(d.Value.DraftId));
                        var result = dbset.Join(dbsetDraftRef, doc => doc.Id, dtd => dtd.Value.DocumentId, (doc, dtd) => new { DocumentId = dtd.Value.DocumentId, DraftId = dtd.Value.DraftId }).ToList();
                        result.ForEach(m =>
                        {
                            // If several references point to the same draft, the one written last
                            // overwrites the earlier ones in the dictionary.
                            dicIds[m.DraftId] = m.DocumentId;
                        });
                        return await Task.FromResult(dicIds);

                    });
                    // Load document id from the data loader
                    return loader.LoadAsync(context.Source.Value.DraftId);
                }
                );
        }
    }
}
