/*
 * Maps a resource collection descriptor to a GraphQL object. Most of its fields copy descriptor
 * properties straight through. The "documentTypes" field lists the known document types that this
 * collection names. The "documents" field queries storage for documents of those types that the
 * caller may see. It then applies optional "orderby" and "filterbytype" arguments to the loaded
 * list.
 */
using GraphQL;
using GrapeCity.Enterprise.Storage.Facade;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    ///<summary>
    ///Resourc Collection
    ///</summary>
   public  class ResourceType : ObjectGraphType<ResourceDescriptor>
    {
        public ResourceType()
        {
            Field<StringGraphType>("name", "Resource collection name", null, x => x.Source.Name);
            Field<IntGraphType>("order", "Resource collection entry display priority", null, x => x.Source.Order);
            Field<StringGraphType>("iconCssClass", "Resource collection icon", null, x => x.Source.IconCssClass);
            Field<StringGraphType>("color", "Resource icon color", null, x => x.Source.Color);
            Field<ListGraphType<DocumentTypeType>>("documentTypes", "Document types", null, context =>
            {
                var queryContext = context.GetQueryContext();
                var knownTypes = GraphqlImpl.GetKnownDocumentTypes(queryContext.Services);
                // A type named by the descriptor but missing from the known types is silently
                // dropped.
                var documentTypes = knownTypes.Where(dt => context.Source.DocumentTypes.Contains(dt.Key)).ToList();
                return documentTypes;
            });
            Field<ListGraphType<DocumentInterface>>("documents", "Document types",
               new QueryArguments(
                   new QueryArgument<StringGraphType> { Name = "orderby" },
                   new QueryArgument<StringGraphType> { Name = "filterbytype" }
                   ),
               context =>
               {
                   var queryContext = context.GetQueryContext() as QueryContext;
                   var isMobile = queryContext.IsMobileRequest;
                   // A document is kept only if it is not hidden on mobile for a mobile request,
                   // its type is among the allowed keys, and it is either not hidden in the portal
                   // or the current user created it or is a super user. Nullable flags count as
                   // false unless they are true.
                   var session = queryContext.StorageSession;
                   // List of all known document types
                   var knowntypes = GraphqlImpl.GetKnownDocumentTypes(queryContext.Services)
                       .Where(dt => context.Source.DocumentTypes.Contains(dt.Key)); // intersect with types known to this resource connection
                   // The keys are copied into a list so the storage predicate can test membership
                   // with Contains.
                   var knownTypeKeys = knowntypes.Select(kt => kt.Key).ToList();
                   // Now find all documents which are of those types
                   IEnumerable<Envelope<Document>> docs = session
                       .Query<Document>()
                       .Where(doc =>
                             (isMobile == false || doc.Value.HideOnMobile != true)
                             && knownTypeKeys.Contains(doc.Value.DocumentType)
                             && (doc.Value.HideInDocumentPortal != true ||
                                 doc.CreatedBy.Equals(session.CurrentUser.Key) ||
                                 session.CurrentUser.IsSuperUser())
                       )
                       .ToList();

                   //Order
                   var orderBy = context.GetArgument<string>("orderby");
                   // A blank or missing "orderby" leaves the documents in the order storage
                   // returned them.
                   if (!string.IsNullOrWhiteSpace(orderBy))
                   {
                       docs = PortalQuery.OrderDocuments(orderBy, docs);
                   }

                   //Filter
                   var filterByType = context.GetArgument<string>("filterbytype");
                   if (!string.IsNullOrWhiteSpace(filterByType))
                   {
                       // Filtering runs after ordering, and Where keeps that order. The test is an
                       // exact string match, so a type outside this collection's types gives an
                       // empty array.
                       docs = docs.Where(doc => doc.Value.DocumentType == filterByType);
                   }

                   //Return
                   return docs.ToArray();

               });
        }
    }
}
