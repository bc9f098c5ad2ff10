/*
 * Lets a cache ask whether its scope is currently in a transaction.
 */
namespace GrapeCity.Enterprise.Storage
{
    public interface IEnvelopeCacheScope
    {
        bool IsInTransaction();
    }
}
