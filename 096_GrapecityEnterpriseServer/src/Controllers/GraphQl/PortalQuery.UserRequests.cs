/*
 * Resolves a portal GraphQL field listing publish requests of the chosen draft types, narrowed by
 * which list the caller asks for. The resolver reads its two arguments and builds a query over the
 * request's storage session. It filters that query per list kind and returns the matches with the
 * most recently modified first.
 */
namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    using global::GraphQL;
    using global::GraphQL.Types;
    using System.Collections.Generic;
    using System.Linq;
    using Grapecity.Enterprise.Server.GraphQL;
    using Grapecity.Enterprise.Server.Storage;
    using GrapeCity.Enterprise.Storage.Facade;
    using GrapeCity.Enterprise.Storage.Extension;

    public partial class PortalQuery : ObjectGraphType
    {
        private object UserRequests(IResolveFieldContext<object> context)
        {
            var requestTypes = context.GetArgument<string>("types");
            var prType = context.GetArgument<string>("prType");
            // Types are split on commas and uppercased so the match below ignores case, e.g.
            // "report,,dashboard" gives REPORT and DASHBOARD; a null or empty argument leaves the
            // array empty, so no request matches.
            var draftTypes = string.IsNullOrEmpty(requestTypes) ? new string[] { } : requestTypes.Split(",", System.StringSplitOptions.RemoveEmptyEntries).Select(t => t.ToUpper()).ToArray();
            var queryContext = context.GetQueryContext();
            var storageSession = queryContext.StorageSession;
            var currentUser = storageSession.CurrentUser;
            var pubRquests = storageSession.Query<PublishRequest>().Where(m => draftTypes.Contains(m.Value.DraftType.ToUpper()));
            var isApprover = CheckCurrentUserIsApprover(storageSession);
            var softDelDocIds = new List<string>();
            // Soft-deleted document ids are fetched only for the two pending lists, the only cases
            // that join against document references.
            if (prType == "myRequests" || prType == "requestsToMe")
            {
                softDelDocIds = storageSession.QuerySoftDeleted<Document>().Select(d => d.Id).ToList();
            }
            switch (prType)    
            {
                case "myRequests":
                    // Keeps pending requests the current user created, but only when a reference
                    // links their draft to a document that is not soft-deleted; a draft with no
                    // such reference drops out of the inner join.
                    pubRquests = pubRquests.Join(storageSession.Query<DocumentToDraftRef>().Where(dtd => !softDelDocIds.Contains(dtd.Value.DocumentId)),
                                                pr => pr.Value.DraftId,
                                                draftRef => draftRef.Value.DraftId,
                                                (pr, draftRef) => new { pr, draftRef })
                                        .Where(v => v.pr.CreatedBy == currentUser.Key && v.pr.Value.Status == PublishRequestStatus.Todo)
                                        .Select(v => v.pr);
                    break;
                case "requestsToMe":
                    pubRquests = pubRquests.Join(storageSession.Query<DocumentToDraftRef>().Where(dtd => !softDelDocIds.Contains(dtd.Value.DocumentId)),
                                                pr => pr.Value.DraftId,
                                                draftRef => draftRef.Value.DraftId,
                                                (pr, draftRef) => new { pr, draftRef })
                                        .Where(v => isApprover && v.pr.Value.Status == PublishRequestStatus.Todo)
                                        .Select(v => v.pr);
                    break;
                // History lists skip the document join and keep every non-pending request the user
                // created or approved.
                case "myRequestsHistory":
                    pubRquests = pubRquests.Where(m => m.CreatedBy == currentUser.Key && m.Value.Status != PublishRequestStatus.Todo);
                    break;
                case "requestsToMeHistory":
                    pubRquests = pubRquests.Where(m => m.Value.ApproveBy == currentUser.Key && m.Value.Status != PublishRequestStatus.Todo);
                    break;
            }

            // An unrecognized prType matches no case, so only the draft-type filter applies;
            // ToList runs the query here.
            return pubRquests.OrderByDescending(m => m.Modified).ToList();
        }
    }
}
