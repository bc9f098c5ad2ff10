/*
 * Public outcome of a file transfer: its transport ID, its status, and the file paths on the
 * remote side.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming;
using JetBrains.Annotations;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

[PublicAPI]
public class TransportResult
{
    public TransportID TransportID { get; set; }

    public TransportStatus TransportStatus { get; set; }

    public string[] RemoteFilePaths { get; set; }
}
