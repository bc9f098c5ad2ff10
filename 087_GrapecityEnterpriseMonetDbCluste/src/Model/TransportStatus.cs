/*
 * Two states for a file transport: a remote copy or a local reference.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

public enum TransportStatus
{
    RemoteCopy,
    LocalReference
}
