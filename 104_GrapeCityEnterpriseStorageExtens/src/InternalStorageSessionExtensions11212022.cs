/*
 * Casts a storage session to an interface that holds typed state under string keys. The public
 * SetContext, TryGetContext and TryRemoveContext wrappers throw on a null or empty key before
 * forwarding here.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    // The following interfaces and methods are internal purpose and MUST NOT be used by any clients.
    internal static class InternalStorageSessionExtensions11212022
    {
        public static IExtendedStorageSession11212022 Extend11212022(this IStorageSession session)
        {
            if (session is IExtendedStorageSession11212022 extendedSession)
            {
                return extendedSession;
            }

            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }

    public interface IExtendedStorageSession11212022
    {
        void SetContext<T>(string key, T value);
        bool TryGetContext<T>(string key, out T value);
        /// <summary>
        /// Declared to report success as a flag and to hand back the removed value through the out
        /// parameter.
        /// </summary>
        bool TryRemoveContext<T>(string key, out T value);
    }
}
