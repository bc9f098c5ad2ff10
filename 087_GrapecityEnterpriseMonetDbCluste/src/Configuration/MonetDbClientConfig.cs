/*
 * Extends the shared cluster settings with one nullable wait timeout that defaults to 20 unless
 * configuration overrides it.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using JetBrains.Annotations;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Configuration;

[PublicAPI]
public class MonetDbClientConfig : ClusterBaseConfig
{
    /// <summary>
    /// 等待集群变得可用的超时时间，单位：秒
    /// </summary>
    public int? WaitingForClusterReadyTimeout { get; set; } = 20;
}
