/*
 * Exception for a server node that has gone offline; its message embeds the node's ID and its
 * address formatted by HostPort, and it keeps the node for callers.
 */
using System;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Exceptions;

public class ServerNodeOfflineException : Exception
{
    public ServerNodeOfflineException(NodeInfo nodeInfo, Exception inner = null) : base(
        $"The cluster server system <ID:{nodeInfo.ID}, Addr:{nodeInfo.Address.HostPort()}> has been offline", inner)
    {
        NodeInfo = nodeInfo;
    }

    public NodeInfo NodeInfo { get; }
}
