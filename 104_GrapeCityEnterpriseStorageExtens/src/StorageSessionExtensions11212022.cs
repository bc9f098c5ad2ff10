using System;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Extension
{
    public static class StorageSessionExtensions11212022
    {
        /// <summary>
        /// Save some state to session storage, getting from <see cref="IExtendedStorageSession11212022.TryGetContext{T}(string, out T)"/>.
        /// </summary>
        public static void SetContext<T>(this IStorageSession session, string key, T value)
        {
            // A null or empty key is rejected before the session is touched. The same rule guards
            // the get and remove methods, so an empty key can never be stored.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            // The value itself may be null or default. Only the key is checked.
            session.Extend11212022().SetContext(key, value);
        }

        /// <summary>
        /// Try get some state save as <see cref="IExtendedStorageSession11212022.SetContext{T}(string, T)"/>.
        /// </summary>
        public static bool TryGetContext<T>(this IStorageSession session, string key, out T value)
        {
            // Same key rule as SetContext. An invalid key throws instead of returning false.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            // On a false result, value holds whatever the session implementation assigns.
            return session.Extend11212022().TryGetContext(key, out value);
        }

        /// <summary>
        /// Try remove some state save as <see cref="IExtendedStorageSession11212022.SetContext{T}(string, T)"/>.
        /// </summary>
        public static bool TryRemoveContext<T>(this IStorageSession session, string key, out T value)
        {
            // Same key rule as SetContext, so removal never sees an empty key.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            return session.Extend11212022().TryRemoveContext(key, out value);
        }
    }
}
