using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akka.Cluster;

namespace Grapecity.Enterprise.Scheduler.Common.Tools
{
    /// <summary>
    /// Waits until this node is up in the cluster and, when roles are given, until a living
    /// member holds each of them.
    /// </summary>
    internal static class ClusterReadyTool
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(200);

        public static async Task ClusterReady(this Akka.Cluster.Cluster cluster, CancellationToken token, params string[] roles)
        {
            while (true)
            {
                token.ThrowIfCancellationRequested();
                if (IsReady(cluster, roles))
                    return;
                await Task.Delay(PollInterval, token).ConfigureAwait(false);
            }
        }

        private static bool IsReady(Akka.Cluster.Cluster cluster, string[] roles)
        {
            if (cluster.IsTerminated)
                throw new InvalidOperationException("The cluster has been terminated");
            if (cluster.SelfMember.Status != MemberStatus.Up && cluster.SelfMember.Status != MemberStatus.WeaklyUp)
                return false;
            if (roles == null || roles.Length == 0)
                return true;
            var living = cluster.State.Members.Where(m => m.Status == MemberStatus.Up || m.Status == MemberStatus.WeaklyUp).ToArray();
            return roles.All(role => living.Any(m => m.HasRole(role)));
        }
    }
}
