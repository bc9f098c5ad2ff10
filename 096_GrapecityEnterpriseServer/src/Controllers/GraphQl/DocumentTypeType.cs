/*
 * Exposes a plugin document type as a GraphQL object. Scalar fields copy the type's own
 * properties, while "documents" and "documentCount" query the request's storage session for
 * documents whose DocumentType equals the type's Key. Both resolvers take the storage session and
 * mobile flag from the QueryContext, and for mobile requests they drop documents flagged
 * HideOnMobile. The list resolver also applies optional ordering, then offset and limit, before
 * running the query.
 */
using GraphQL;
using System.Linq;
using System;
using GraphQL.Types;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.GraphQL;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public class DocumentTypeType : ObjectGraphType<Plugins.DocumentType>
    {
        public DocumentTypeType()
        {
            Field<StringGraphType>("key", "Key identifier", resolve: x => x.Source.Key);
            Field<StringGraphType>("name", "Document type display name", resolve: x => x.Source.Name);
            Field<StringGraphType>("baseDocumentTypeKey", "Document type display name", resolve: x => x.Source.BaseDocumentTypeKey);
            Field<StringGraphType>("description", "Document type description", resolve: x => x.Source.Description);
            Field<StringGraphType>("iconCssClass", "Document type icon", resolve: x => x.Source.IconCssClass);
            Field<ListGraphType<StringGraphType>>("knownContentTypes", "Content types that are recognized by the plugin", resolve: x => x.Source.KnownContentTypes);
            Field<ListGraphType<StringGraphType>>("knownFileTypes", "Content types that are recognized by the plugin", resolve: x => x.Source.KnownFileTypes);
            
            Field<ListGraphType<DocumentInterface>>(
                "documents",
                "List of documents with this document type",
                new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "orderby" },
                    new QueryArgument<StringGraphType> { Name = "lng" },
                    new QueryArgument<IntGraphType> { Name = "limit" },
                    new QueryArgument<IntGraphType> { Name = "offset" }
                ),
                context =>
                {
                    // Missing arguments default to null or -1, and -1 means "not applied", so
                    // paging only happens when the client passes zero or more.
                    var orderby = context.GetArgument<string?>("orderby", null);
                    var lng = context.GetArgument<string?>("lng", null);
                    var limit = context.GetArgument<int>("limit", -1);
                    var offset = context.GetArgument<int>("offset", -1);

                    // The cast assumes the query context is a QueryContext; with any other type
                    // the null-forgiving access below throws a NullReferenceException.
                    var queryContext = context.GetQueryContext() as QueryContext;
                    var isMobile = queryContext!.IsMobileRequest;

                    var session = queryContext.StorageSession;
                    // For mobile requests a document passes when HideOnMobile is null or false,
                    // and only true excludes it; non-mobile requests ignore the flag.
                    var queryable = session.Query<Document>().Where(doc =>
                         (isMobile == false || doc.Value.HideOnMobile != true) &&
                        doc.Value.DocumentType == context.Source.Key
                    );

                    if (!string.IsNullOrWhiteSpace(orderby))
                    {
                        // "-created" is appended as a tie-breaker unless the order already
                        // mentions created, e.g. "name" becomes "name,-created". The check is a
                        // substring test, so any field name containing "created" skips it.
                        if (!orderby.Contains("created"))
                            orderby = string.Join(',', orderby, "-created");
                        queryable = PortalQuery.OrderDocuments(lng, orderby, session, queryable);
                    }

                    // Skip runs before Take, so offset 20 and limit 10 return items 21 to 30;
                    // limit 0 is applied and yields an empty list.
                    if (offset > -1)
                        queryable = queryable.Skip(offset);
                    if (limit > -1)
                        queryable = queryable.Take(limit);

                    // ToArray runs the query now and returns a materialized array rather than a
                    // deferred queryable.
                    return queryable.ToArray();
                });

            Field<IntGraphType>(
                "documentCount",
                "Document count with this document type",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext() as QueryContext;
                    var isMobile = queryContext!.IsMobileRequest;

                    var session = queryContext.StorageSession;
                    // Uses the same filter as the documents list but without ordering or paging,
                    // so the count matches the unpaged list.
                    var count = session.Query<Document>().Where(doc =>
                         (isMobile == false || doc.Value.HideOnMobile != true) &&
                        doc.Value.DocumentType == context.Source.Key
                    ).Count();
                    return count;
                });
        }
    }
}
