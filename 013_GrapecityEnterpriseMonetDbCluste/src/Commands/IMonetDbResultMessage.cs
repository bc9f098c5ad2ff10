/*
 * Result shape shared by all commands: the query ID copied from the command, a success flag, and
 * an error code and cause set on failure.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal interface IMonetDbResultMessage
    {
        string QueryId { get; set; }

        bool Success { get; set; }

        int ErrorCode { get; set; }

        string FailureCause { get; set; }
    }
}
