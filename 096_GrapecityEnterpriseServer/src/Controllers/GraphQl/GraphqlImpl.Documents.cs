using System;
using System.Collections.Generic;
using System.Linq;
using GraphQL;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    internal static partial class GraphqlImpl
    {
        /// <summary>
        /// The "types" argument as a list ("a,,b" gives a and b); none matches no document, as
        /// documentsCount counts them.
        /// </summary>
        private static string[] TypesArgument(IResolveFieldContext context)
        {
            var typesStr = context.GetArgument<string>("types");
            return string.IsNullOrEmpty(typesStr) ? Array.Empty<string>() : typesStr.Split(",", StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Documents of the given types the request may see (mobile requests leave out documents
        /// hidden on mobile; the licence filter applies), deleted ones when asked, in the order
        /// asked for ("orderby" in the "lng" language), then offset and limit.
        /// </summary>
        public static object GetDocuments(IResolveFieldContext<object> context)
        {
            var types = TypesArgument(context);
            var orderBy = context.GetArgument<string>("orderby");
            var lng = context.GetArgument<string>("lng");
            var limit = context.GetArgument<int?>("limit");
            var offset = context.GetArgument<int?>("offset");
            var deleted = context.GetArgument<bool>("deleted", false);

            var queryContext = context.GetQueryContext() as QueryContext;
            var isMobile = queryContext.IsMobileRequest;
            var session = queryContext.StorageSession;
            var documents = deleted ? session.QuerySoftDeleted<Document>() : session.Query<Document>();
            documents = documents.Where(doc => (isMobile == false || doc.Value.HideOnMobile != true) && types.Contains(doc.Value.DocumentType));
            documents = LicenseDocFilter.ApplyExtFilter(documents, queryContext.HttpContext);
            documents = PortalQuery.OrderDocuments(lng, orderBy, session, documents);
            if (offset > 0)
            {
                documents = documents.Skip(offset.Value);
            }
            if (limit > 0)
            {
                documents = documents.Take(limit.Value);
            }
            return documents.ToList();
        }

        private static IQueryable<Envelope<DocumentDraft>> QueryDrafts(IResolveFieldContext<object> context)
        {
            var types = TypesArgument(context);
            var queryContext = context.GetQueryContext() as QueryContext;
            var drafts = queryContext.StorageSession.Query<DocumentDraft>().Where(d => types.Contains(d.Value.DocumentType));
            return LicenseDocFilter.ApplyExtFilter(drafts, queryContext.HttpContext);
        }

        /// <summary>
        /// Drafts of the given types the request may see (licence filter applied).
        /// </summary>
        public static object GetDocumentdrafts(IResolveFieldContext<object> context)
        {
            return QueryDrafts(context).ToList();
        }

        public static object GetDocumentdraftCount(IResolveFieldContext<object> context)
        {
            return QueryDrafts(context).Count();
        }

        /// <summary>
        /// Whether other documents refer to the document (current version references), with their
        /// titles.
        /// </summary>
        public static PortalQuery.DocumentReferInfo GetReferenceInfo(IStorageSession session, string documentId)
        {
            var referencingIds = session.Query<DocumentReference>()
                .Where(r => r.Value.RefId == documentId)
                .Select(r => r.Value.DocumentId)
                .ToList()
                .Distinct()
                .ToList();
            var titles = referencingIds.Count == 0
                ? new List<string>()
                : session.Query<Document>().Where(d => referencingIds.Contains(d.Id)).Select(d => d.Value.Title).ToList();
            return new PortalQuery.DocumentReferInfo { BeReferenced = titles.Count > 0, DocumentTitles = titles };
        }
    }
}
