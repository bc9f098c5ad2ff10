using GraphQL;
using GrapeCity.Enterprise.Storage.Facade;
using GraphQL.DataLoader;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.DependencyInjection;


namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    ///<summary>
    ///Represents a document revision
    ///</summary>
    class RevisionType : ObjectGraphType<Revision<Document>>
    {
        public RevisionType()
        {
            Field(x => x.Version).Name("no").Description("Document revision");
            Field<StringGraphType>("Comment", "Comment, describing the changes in the revision", null, context => context.Source.Comment);
            // Missing meta is returned as an empty string, never null.
            Field<StringGraphType>("meta", "Meta info of the document revision", null, s => s.Source.Value.Meta ?? "");
            // Builds the author from the stored id and name rather than looking the user up.
            Field<UserType>("modified_by", "Author of the changes.", null, context => DbUser.MakeFakeUser(context.Source.ModifiedBy, context.Source.Value.ModifierName) );
            Field<DateTimeGraphType>("modified", "Date/time the changes were made at", null, x => Utils.FixToLocalTime(x.Source.Modified));
            // Link embeds both document id and version, so it points at this revision, not the
            // latest.
            Field<StringGraphType>("contentUrl", "Gets the url to download content of the document revision", null, context => $"/api/documents/{new StorageDocumentId(context.Source.RefId, context.Source.Version)}");
            Field<ListGraphType<DocumentRefType>>("references", "List of references to dependent documents", null,
                context =>
                {
                    var session = context.GetQueryContext().StorageSession;
                    var resolver = context.GetQueryContext().Services.GetRequiredService<IDataLoaderContextAccessor>();
                    // Batched under a fixed key, so references for all revisions in one query are
                    // fetched together per RefId.
                    // (Build mend: the DataLoaderFetchDocumentReferences helper is not in the sources;
                    // the loader is the one DocumentDraftType uses, keyed by id and this revision's number.)
                    var refResolver = context.GetQueryContext().Services.GetRequiredService<IDocumentRefResolver>();
                    var loader = resolver.Context.GetOrAddCollectionBatchLoader<(string, int), DocumentRefDescriptionExt>("Get document reference descriptions",
                        (tups, token) => System.Threading.Tasks.Task.FromResult(refResolver.Resolve(tups, true, false)));
                    return loader.LoadAsync((context.Source.RefId, context.Source.Version));
                });
        }
    }
}
