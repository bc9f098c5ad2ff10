/*
 * Counts publish requests for a GraphQL field and declares the GraphQL types and plain holders for
 * document info, reference info and locale data. Collect starts from every publish request whose
 * draft type is in the "types" argument. It then narrows the set by the "prType" view: pending
 * requests the user made, pending requests an approver may act on, or past requests the user made
 * or approved. It returns only the count.
 */
using GraphQL;
using GraphQL.Types;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.GraphQL;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public partial class PortalQuery : ObjectGraphType
    {
        private object Collect(IResolveFieldContext<object> context)
        {
            var types = context.GetArgument<string>("types");
            var prType = context.GetArgument<string>("prType");
            // Entries are uppercased but not trimmed, so "pdf,rdl" gives ["PDF","RDL"] while "pdf,
            // rdl" gives "PDF" and " RDL". A null or empty argument gives an empty array, so the
            // filter below matches nothing and the count is 0.
            var searchTypes = string.IsNullOrEmpty(types) ? new string[] { } : types.Split(
                    ",",
                    StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.ToUpper())
                .ToArray();
            var ssA = context.GetQueryContext().StorageSession;
            var curUser = ssA.CurrentUser;
            #region
            // Both sides are uppercased, so the draft type match ignores case.
            IQueryable<Envelope<PublishRequest>> result = ssA.Query<PublishRequest>()
                .Where(m => searchTypes.Contains(m.Value.DraftType.ToUpper()));
            var isApprover = CheckCurrentUserIsApprover(ssA);
            List<string> softDelDocIds = new List<string>();
            // Soft-deleted document ids are loaded only for the two pending views, since only they
            // join through DocumentToDraftRef.
            if (prType == "myRequests" || prType == "requestsToMe")
                softDelDocIds = (from d in ssA.QuerySoftDeleted<Document>() select d.Id).ToList();
            switch (prType)
            {
                case "myRequests":
                    // The join drops requests whose draft is not linked to a live document. A
                    // request yields one row per matching link row.
                    result = from pr in result
                             join draftRef in ssA.Query<DocumentToDraftRef>().Where(dtd => !softDelDocIds.Contains(dtd.Value.DocumentId)) 
                             on pr.Value.DraftId equals draftRef.Value.DraftId
                             where pr.CreatedBy == curUser.Key && pr.Value.Status == PublishRequestStatus.Todo
                             select pr;
                    break;
                case "requestsToMe":
                    result = from pr in result
                             join draftRef in ssA.Query<DocumentToDraftRef>().Where(dtd => !softDelDocIds.Contains(dtd.Value.DocumentId))
                             on pr.Value.DraftId equals draftRef.Value.DraftId
                             where isApprover && pr.Value.Status == PublishRequestStatus.Todo
                             select pr;
                    break;
                case "myRequestsHistory":
                    result = from m in result
                             where m.CreatedBy == curUser.Key && m.Value.Status != PublishRequestStatus.Todo
                             select m;
                    break;
                case "requestsToMeHistory":
                    // Unlike the view above, this matches on ApproveBy rather than on the creator.
                    result = from m in result
                             where m.Value.ApproveBy == curUser.Key && m.Value.Status != PublishRequestStatus.Todo
                             select m;
                    break;
            }
            // An unknown or missing prType skips every case, so only the draft type filter
            // applies.
            return result.Count();
            #endregion
        }

        public class DocumentInfoType : ObjectGraphType<DocumentInfo>
        {
            public DocumentInfoType()
            {
                // All three fields are declared non-null strings.
                Field<NonNullGraphType<StringGraphType>>("documentId",
                    resolve: x => x.Source.DocumentId);

                Field<NonNullGraphType<StringGraphType>>("documentName",
                    resolve: x => x.Source.DocumentName);

                Field<NonNullGraphType<StringGraphType>>("documentType",
                    resolve: x => x.Source.DocumentType);
            }
        }

        public class DocumentInfo
        {
            public string DocumentId;
            public string DocumentName;
            public string DocumentType;
        }

        public class DocumentBeReferencedInfoType : ObjectGraphType<DocumentReferInfo>
        {
            public DocumentBeReferencedInfoType()
            {
                // beReferenced is a nullable boolean, unlike the non-null fields of
                // DocumentInfoType.
                Field<BooleanGraphType>("beReferenced",
                    resolve: x => x.Source.BeReferenced);

                Field<ListGraphType<StringGraphType>>("documentTitles",
                 resolve: x => x.Source.DocumentTitles);
            }
        }

        public class DocumentReferInfo
        {
            public bool BeReferenced { get; set; }

            public List<string> DocumentTitles { get; set; }
        }

        public partial class LocaleDocEnvWrapper
        {
            /// <summary>
            /// Pairs a document wrapper with its type locale and extension locale envelopes.
            /// </summary>
            public DocEnvWrapper EnvWrapper { get; set; }
            public Envelope<DocTypeLocale> DocTypeLocale { get; set; }
            public Envelope<DocExtLocale> DocExtLocale { get; set; }
        }
    }
}
