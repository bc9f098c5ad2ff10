using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Facade
{
    /// <summary>
    /// Represents identity of user.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// Gets the key of current user.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Gets the display name of current user.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Gets the email of current user.
        /// </summary>
        string Email { get; }

        /// <summary>
        /// Gets the roles of current user.
        /// </summary>
        string[] Roles { get; }

        /// <summary>
        /// Gets the extended information of current user provided by platform. Value could be any object type.
        /// </summary>
        IReadOnlyDictionary<string, object> ExtendedInfo { get; }
    }
}
