/*
 * Narrows a session to the silent-update interface used by StorageSessionExtensions11152021. When
 * the runtime type does not implement it, StorageInternalException is raised at call time.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionExtensions11152021
    {
        public static IExtendedStorageSession11152021 Extend11152021(this IStorageSession session)
        {
            if (session is IExtendedStorageSession11152021 extSession)
                return extSession;
            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }
}
