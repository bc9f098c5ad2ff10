/*
 * Declares one hook through which an implementation receives a CancellationToken for stopping.
 */
using System.Threading;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common
{
    public interface IApplicationEvent
    {
        void RegisterStop(CancellationToken stopToken);
    }
}
