/*
 * Registry of lock services keyed by model document id, with add, refresh, expiry refresh, lookup
 * and removal by that id.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    public interface ILockStore
    {
        bool RemoveService(string modelDocId);

        void AddService(string modelDocId, ILockService service);
        
        void RefreshService(string modelDocId, ILockService service);

        void RefreshExpire(string modelDocId);

        bool TryGetService(string modelDocId, out ILockService service);
    }
}
