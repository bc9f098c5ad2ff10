/*
 * Records a request to publish a draft: the draft id, type and title, the approver and approval
 * time, a Commit string, author names and a status. Access control here is per row.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    [RowAccessControl]
    public class PublishRequest
    {
        public string DraftId { get; set; }
        public string DraftType { get; set; }
        public string Title { get; set; }
        public string ApproveBy { get; set; }
        public string ApproveByName { get; set; }
        public DateTime Approved { get; set; }
        public string Commit { get; set; }
        public string ModifierName { get; set; }
        public string CreaterName { get; set; }

        public PublishRequestStatus Status { get; set; }
    }
}
