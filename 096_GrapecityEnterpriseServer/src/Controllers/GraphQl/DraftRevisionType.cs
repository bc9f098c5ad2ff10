/*
 * Maps a draft revision to a GraphQL object. Most fields read the revision directly. The author is
 * formed from the id and modifier name stored on the revision, and the content URL is built from
 * the reference id and version. References go through a request-scoped batch loader, so many
 * revisions resolved in one query share a single resolver call.
 */
using GraphQL;
using System;
using GraphQL.DataLoader;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public class DraftRevisionType : ObjectGraphType<Revision<DocumentDraft>>
    {
        public DraftRevisionType()
        {
            // Publishes the revision's Version under the field name "no".
            Field<int>(x => x.Version).Name("no").Description("Document draft revision");

            Field<StringGraphType>(
                "Comment",
                "Comment, describing the changes in the revision",
                resolve: context => context.Source.Comment
            );

            // Returns an empty string instead of null when the draft has no meta.
            Field<StringGraphType>(
                "meta",
                "Meta info of the document draft revision",
                resolve: c => c.Source.Value.Meta ?? ""
            );

            // The author comes from the ModifiedBy id and ModifierName recorded on this revision.
            Field<UserType>(
                "modified_by",
                "Author of the changes.",
                resolve: context => DbUser.MakeFakeUser(context.Source.ModifiedBy, context.Source.Value.ModifierName)
            );

            Field<DateTimeGraphType>(
                "modified",
                "Date/time the changes were made at",
                resolve: x => x.Source.Modified.FixToLocalTime()
            );

            Field<StringGraphType>(
                "contentUrl",
                "Gets the url to download content of the document revision",
                resolve: context =>
                {
                    // Combining RefId with Version makes the URL address this exact revision
                    // rather than the latest draft; the path segment is the id's string form.
                    var docid = new StorageDocumentId(context.Source.RefId, context.Source.Version);
                    return $"/api/documents/{docid}";
                }
            );

            Field<ListGraphType<DocumentRefType>>(
                "references",
                "List of references to dependent documents",
                resolve: context =>
                {
                    var session = context.GetQueryContext().StorageSession;
                    var accessor = context.GetQueryContext().Services.GetRequiredService<IDataLoaderContextAccessor>();
                    // Batches reference lookups for every revision resolved in the request; the
                    // name must stay unique per loader, as it is the cache key in the data loader
                    // context.
                    // (Build mend: the DocumentRefs.GetCachedRefDescEx helper is not in the sources; the
                    // loader is the one DocumentDraftType uses for drafts, keyed by id and revision.)
                    var refResolver = context.GetQueryContext().Services.GetRequiredService<IDocumentRefResolver>();
                    // Keys are (RefId, Version) pairs. The loader gathers them across all
                    // revisions in the request and passes them to one Resolve call with both flags
                    // set to true. LoadAsync returns a pending result that is filled when the
                    // batch runs.
                    var batchLoader = accessor.Context.GetOrAddCollectionBatchLoader<(string, int), DocumentRefDescriptionExt>("Get document draft reference descriptions",
                        (keys, ct) => System.Threading.Tasks.Task.FromResult(refResolver.Resolve(keys, true, true)));
                    return batchLoader.LoadAsync((context.Source.RefId, context.Source.Version));
                });
        }
    }
}
