/*
 * Lifecycle points of a session factory that callbacks can subscribe to.
 */
namespace GrapeCity.Enterprise.Storage.Configuration
{
    public enum StorageSessionFactoryEvent
    {
        Initializing,
        Initialized,
    }
}
