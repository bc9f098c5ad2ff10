/*
 * Reply to a write command, with success and, on failure, an error code and cause.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_RunWriteCommandResponseMessage : IServerResponseMessage
{
    public string QueryId { get; set; }

    public bool Success { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
