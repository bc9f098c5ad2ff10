/*
 * Outcome of a lock attempt; by default the lock is not taken and there is no lock number.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

public sealed class LockResult
{
    public bool LockTaken { get; set; } = false;

    public string LockNo { get; set; } = null;
}
