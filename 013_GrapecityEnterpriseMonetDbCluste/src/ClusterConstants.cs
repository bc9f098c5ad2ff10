/*
 * Shared defaults for the MonetDB cluster: the cluster name, the node roles, the primary key
 * field, and the shutdown wait.
 */
#nullable enable
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common;

internal static class ClusterConstants
{
    public const string DefaultClusterName = "MonetDbCluster";
    public const string DefaultBootstrapRole = "bootstrap";
    public const string DefaultClientRole = "monetdb-client";
    public const string DefaultServerRole = "monetdb-server";
    public const string DefaultMonetDbPrimaryKey = "_id";
    /// <summary>
    /// Bounds each of the two termination waits in RestartSystemTool.RestartAsync.
    /// </summary>
    public static readonly TimeSpan ShutdownTimeout = TimeSpan.FromSeconds(60);
}
