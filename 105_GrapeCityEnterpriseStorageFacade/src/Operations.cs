using System;

namespace GrapeCity.Enterprise.Storage.Facade
{
    /// <summary>
    /// Enum bit flag of privileges on entities.
    /// </summary>
    // A name just before a member with the same value is another name the server's code uses
    // for it; ToString and OeprationsExtensions.ToStringValue write the member's own (last) name
    // (zero's first, None).
    [Flags]
    public enum Operations
    {
        /// <summary>
        /// None is zero, so testing HasFlag(None) is always true.
        /// </summary>
        None = 0,
        _ = None,
        CreateInContainer = Create,
        Create = 0b000001,
        CanRead = Read,
        Export = Read,
        Read = 0b000010,
        Update = 0b000100,
        Delete = 0b001000,
        /// <summary>
        /// Modify is 13 (0b001101), combining Create, Update and Delete without Read.
        /// </summary>
        Modify = Create | Update | Delete,
        ChangePermissions = ChangePermission,
        Share = ChangePermission,
        ChangePermission = 0b010000,
        Use = Execute,
        Execute = 0b100000,
        ExecuteRead = Read | Execute,
        ReadRun = Read | Execute,
        /// <summary>
        /// FullControl is 54 and lacks Create and Delete. All adds them back, giving 63.
        /// </summary>
        FullControl = Read | Update | ChangePermission | Execute,
        Administrator = All,
        All = FullControl | Create | Delete,
        /// <summary>
        /// Working with a document's content beyond running it; with Read and Execute it is the
        /// full access that is passed on to referenced documents.
        /// </summary>
        AccessData = Interact,
        Interact = 0b1000000,
    }
}
