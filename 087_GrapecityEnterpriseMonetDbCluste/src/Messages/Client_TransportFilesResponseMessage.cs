/*
 * Reply to a file transfer giving its transport ID, whether the transfer went remote, and the
 * resulting remote file paths, plus error fields.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal class Client_TransportFilesResponseMessage : IServerResponseMessage
{
    public string QueryId { get; set; }

    public string TransportId { get; set; }

    public bool IsRemoting { get; set; }

    public string[] RemoteFilePaths { get; set; }

    public bool Success { get; set; }

    public int ErrorCode { get; set; }

    public string FailureCause { get; set; }
}
