/*
 * Contract for draft publish requests: creating one from a draft id, checking approval for one id
 * or many, and approving or rejecting with a commit string.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IPublishRequestService
    {
        bool CheckIsApproval(string publishRequestOrDraftId);
        IDictionary<string, bool> CheckIsApprovalByDocumentOrDraftIds(IEnumerable<string> documentOrDraftIds);
        string Create(string draftId);
        (bool, string) DoApprove(string publishRequestId, string commit);
        bool DoReject(string publishRequestId, string commit);
    }
}
