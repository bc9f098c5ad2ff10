/*
 * Builds colon-separated configuration keys, for example ("bootstrap","Port") gives
 * "MonetDbCluster:bootstrap:Port".
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;

internal class ClusterConfiguration
{
    public static string GetSection(string role, string section) => $"MonetDbCluster:{role}:{section}";
}
