/*
 * Narrows a plain storage session to the revision-deletion interface used by the DeleteRevision
 * wrappers. The pattern match returns the same object, so an unsupported session throws.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionExtensions01062022
    {
        public static IExtendedStorageSession01062022 Extend01062022(this IStorageSession session)
        {
            if (session is IExtendedStorageSession01062022 extSession)
                return extSession;
            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interface ver-01062022");
        }
    }
}
