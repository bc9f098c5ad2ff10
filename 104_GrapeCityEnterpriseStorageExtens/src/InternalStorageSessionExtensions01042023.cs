using System;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    // The following interfaces and methods are internal purpose and MUST NOT be used by any clients.
    internal static class InternalStorageSessionExtensions01042023
    {
        /// <summary>
        /// Returns the session itself cast to the extended interface, so the caller works on the
        /// same session object. Throws StorageInternalException if the session lacks support.
        /// </summary>
        public static IExtendedStorageSession01042023 Extend01042023(this IStorageSession session)
        {
            // The pattern match fails for a null session as well, so null also ends in the
            // exception below.
            if (session is IExtendedStorageSession01042023 extendedSession)
            {
                return extendedSession;
            }

            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interface ver-01042023");
        }
    }

    /// <summary>
    /// Sessions opt into this feature only by implementing this interface.
    /// </summary>
    public interface IExtendedStorageSession01042023
    {
        void RegisterForApplyChanges(Action afterApplyChanges);
    }
}
