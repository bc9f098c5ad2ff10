/*
 * Gets the extended session interface from a plain storage session by a runtime type test.
 * Sessions lacking it throw StorageInternalException instead of returning null.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionExtensions
    {
        public static IExtendedStorageSession Extend(this IStorageSession session)
        {
            if (session is IExtendedStorageSession extSession)
                return extSession;
            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }
}
