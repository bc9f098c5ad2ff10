/*
 * Tracks a publish request through review: none, awaiting review, approved or rejected, with
 * values 0 to 3.
 */
namespace Grapecity.Enterprise.Server.Storage
{
    public enum PublishRequestStatus
    {
        /// <summary>None</summary>
        None,

        /// <summary>待审核</summary>
        Todo,

        /// <summary>已审核</summary>
        Approved,

        /// <summary>审核不通过</summary>
        Rejected
    }
}
