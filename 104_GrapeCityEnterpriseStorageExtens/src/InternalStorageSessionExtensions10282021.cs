/*
 * Narrows a session to the interface behind the async fetch and cache-or-fetch wrappers. The match
 * returns the same session object typed as that interface, and nothing is wrapped.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionExtensions10282021
    {
        public static IExtendedStorageSession10282021 Extend10282021(this IStorageSession session)
        {
            if (session is IExtendedStorageSession10282021 extSession)
                return extSession;
            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }
}
