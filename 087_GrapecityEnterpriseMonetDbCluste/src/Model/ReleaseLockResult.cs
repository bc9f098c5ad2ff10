/*
 * Public outcome of a lock release, reporting whether the lock was released.
 */
using JetBrains.Annotations;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

[PublicAPI]
public class ReleaseLockResult
{
    public bool Released { get; set; }
}
