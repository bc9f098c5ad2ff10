/*
 * Creates an envelope cache bound to a given cache scope.
 */
namespace GrapeCity.Enterprise.Storage
{
    public interface IEnvelopeCacheProvider
    {
        IEnvelopeCache CreateCache(IEnvelopeCacheScope scope);
    }
}
