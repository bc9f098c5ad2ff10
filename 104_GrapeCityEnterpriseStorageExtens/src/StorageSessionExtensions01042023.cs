using System;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Public entry point; it delegates to the session's implementation and never handles the
    /// callback itself.
    /// </summary>
    public static class StorageSessionExtensions01042023
    {
        /// <summary>
        /// Register for the event after successful-commit. <br></br>
        /// Use sparingly, the registered event will release all resources for the session.
        /// </summary>
        public static void RegisterForApplyChanges(this IStorageSession session, Action afterApplyChanges)
        {
            // Throws StorageInternalException when the session does not implement
            // IExtendedStorageSession01042023.
            session.Extend01042023().RegisterForApplyChanges(afterApplyChanges);
        }
    }
}
