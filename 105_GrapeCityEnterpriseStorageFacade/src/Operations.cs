using System;

namespace GrapeCity.Enterprise.Storage.Facade
{
    /// <summary>
    /// Enum bit flag of privileges on entities.
    /// </summary>
    [Flags]
    public enum Operations
    {
        /// <summary>
        /// None is zero, so testing HasFlag(None) is always true.
        /// </summary>
        None = 0,
        Create = 0b000001,
        Read = 0b000010,
        Update = 0b000100,
        Delete = 0b001000,
        /// <summary>
        /// Modify is 13 (0b001101), combining Create, Update and Delete without Read.
        /// </summary>
        Modify = Create | Update | Delete,
        ChangePermission = 0b010000,
        Execute = 0b100000,
        /// <summary>
        /// FullControl is 54 and lacks Create and Delete. All adds them back, giving 63.
        /// </summary>
        FullControl = Read | Update | ChangePermission | Execute,
        All = FullControl | Create | Delete,
    }
}
