using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Publish requests of document drafts (the draft approval flow). A draft is "in approval" while
    /// a request for it has status Todo; such a draft cannot be changed (DocumentDraftService.Update).
    /// Approvers are the ones PortalQuery.CheckCurrentUserIsApprover accepts: super users, the
    /// "approver" role, and the orgadmin/orgapprover roles of the user's organisations.
    /// Create and DoApprove commit their changes; DoReject leaves them to the caller (the GraphQL
    /// doReject field applies the session), as the callers' comments say.
    /// Errors are OperationCanceledException with ErrorCode/ErrorMessage data
    /// (DocumentDraftService.SetErrorInfo). Written for the build from the callers.
    /// </summary>
    public class PublishRequestService : IPublishRequestService
    {
        private readonly IStorageSession _session;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly IServiceProvider _serviceProvider;

        public PublishRequestService(IStorageSession session, IStorageSessionFactory sessionFactory, IServiceProvider serviceProvider)
        {
            _session = session;
            _sessionFactory = sessionFactory;
            _serviceProvider = serviceProvider;
        }

        public bool CheckIsApproval(string publishRequestOrDraftId)
        {
            if (string.IsNullOrEmpty(publishRequestOrDraftId))
            {
                return false;
            }
            var request = _session.Fetch<PublishRequest>(publishRequestOrDraftId);
            if (request != null)
            {
                return request.Value.Status == PublishRequestStatus.Todo;
            }
            var draftId = DocumentDraft.ParseId(publishRequestOrDraftId);
            return _session.Query<PublishRequest>().Any(p => p.Value.DraftId == draftId && p.Value.Status == PublishRequestStatus.Todo);
        }

        public IDictionary<string, bool> CheckIsApprovalByDocumentOrDraftIds(IEnumerable<string> documentOrDraftIds)
        {
            var ids = documentOrDraftIds?.Distinct().ToList() ?? new List<string>();
            // id as given -> draft id (a draft id, or the draft of a document).
            var draftOf = new Dictionary<string, string>();
            var documentIds = new List<string>();
            foreach (var id in ids)
            {
                if (DocumentDraft.IsDraft(id, out var draftId))
                {
                    draftOf[id] = draftId;
                }
                else
                {
                    documentIds.Add(id);
                }
            }
            if (documentIds.Count > 0)
            {
                foreach (var link in _session.Query<DocumentToDraftRef>().Where(r => documentIds.Contains(r.Value.DocumentId)).ToList())
                {
                    draftOf[link.Value.DocumentId] = link.Value.DraftId;
                }
            }
            var draftIds = draftOf.Values.Distinct().ToList();
            var pending = draftIds.Count == 0
                ? new HashSet<string>()
                : _session.Query<PublishRequest>()
                    .Where(p => draftIds.Contains(p.Value.DraftId) && p.Value.Status == PublishRequestStatus.Todo)
                    .Select(p => p.Value.DraftId)
                    .ToList()
                    .ToHashSet();
            return ids.ToDictionary(id => id, id => draftOf.TryGetValue(id, out var d) && pending.Contains(d));
        }

        public string Create(string draftId)
        {
            draftId = DocumentDraft.ParseId(draftId);
            var draft = _session.Fetch<DocumentDraft>(draftId);
            if (draft == null)
            {
                throw DocumentDraftService.SetErrorInfo<OperationCanceledException>(20404, $"The document draft '{draftId}' can not be found.");
            }
            if (CheckIsApproval(draftId))
            {
                throw DocumentDraftService.SetErrorInfo<OperationCanceledException>(20402, "The document is pending approval.");
            }

            var user = _session.CurrentUser;
            var request = _session.Add(new PublishRequest
            {
                DraftId = draftId,
                DraftType = draft.Value.DocumentType,
                Title = draft.Value.Title,
                CreaterName = user?.FriendlyName,
                ModifierName = user?.FriendlyName,
                Status = PublishRequestStatus.Todo,
            });
            _session.ApplyChanges();
            return request.Id;
        }

        public (bool, string) DoApprove(string publishRequestId, string commit)
        {
            var request = GetOpenRequestForApprover(publishRequestId);

            // The draft is published with admin rights (the approver may not own the document),
            // then the request is closed; both are committed together.
            using var adminSession = _sessionFactory.OpenSession(Users.LocalAdmin);
            var draftService = _serviceProvider.GetRequiredService<IDocumentDraftService>();
            var result = draftService.PublishDraft(adminSession, request.Value.DraftId);
            if (!result.Item1)
            {
                return result;
            }

            var adminRequest = adminSession.Get<PublishRequest>(request.Id);
            Close(adminRequest.Value, PublishRequestStatus.Approved, commit);
            adminSession.Update(adminRequest);
            adminSession.ApplyChanges();
            return result;
        }

        public bool DoReject(string publishRequestId, string commit)
        {
            var request = GetOpenRequestForApprover(publishRequestId);
            Close(request.Value, PublishRequestStatus.Rejected, commit);
            _session.Update(request);
            return true;
        }

        private Envelope<PublishRequest> GetOpenRequestForApprover(string publishRequestId)
        {
            if (!IsApprover(_session.CurrentUser))
            {
                throw DocumentDraftService.SetErrorInfo<OperationCanceledException>(20405, "The current user is not an approver.");
            }
            var request = string.IsNullOrEmpty(publishRequestId) ? null : _session.Fetch<PublishRequest>(publishRequestId);
            if (request == null)
            {
                throw DocumentDraftService.SetErrorInfo<OperationCanceledException>(20404, $"The publish request '{publishRequestId}' can not be found.");
            }
            if (request.Value.Status != PublishRequestStatus.Todo)
            {
                throw DocumentDraftService.SetErrorInfo<OperationCanceledException>(20406, "The publish request has been processed.");
            }
            return request;
        }

        private void Close(PublishRequest request, PublishRequestStatus status, string commit)
        {
            var user = _session.CurrentUser;
            request.Status = status;
            request.Commit = commit;
            request.ApproveBy = user?.Key;
            request.ApproveByName = user?.FriendlyName;
            request.Approved = DateTime.Now;
        }

        /// <summary>Same rule as PortalQuery.CheckCurrentUserIsApprover.</summary>
        private static bool IsApprover(IUser user)
        {
            if (user == null)
            {
                return false;
            }
            var roles = new List<string> { "approver" };
            foreach (var id in (user.GetOrganizationIdPath() ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                roles.Add((id + "$orgadmin").ToLower());
                roles.Add((id + "$orgapprover").ToLower());
            }
            return user.IsSuperUser() || (user.Roles ?? Array.Empty<string>()).Any(r => roles.Contains(r.ToLower()));
        }
    }
}
