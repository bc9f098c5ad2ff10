/*
 * Narrows a plain storage session to the hard-delete and soft-delete restore interface. Every
 * public wrapper in StorageSessionExtensions01042022 calls this first, so an unsupported session
 * fails before any storage work.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionExtensions01042022
    {
        public static IExtendedStorageSession01042022 Extend01042022(this IStorageSession session)
        {
            if (session is  IExtendedStorageSession01042022 extSession)
                return extSession;
            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interface ver-01042022");
        }
    }
}
