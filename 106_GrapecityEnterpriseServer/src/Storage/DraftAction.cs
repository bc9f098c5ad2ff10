using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public enum DocumentOperation
    {
        Add = 0,
        Update = 1,
        /// <summary>
        /// Value 2 is not used, and the numbers are fixed explicitly.
        /// </summary>
        Ignore = 3,
        Upgrade = 4
    }

    [Flags]
    public enum DocumentAction
    {
        /// <summary>
        /// Cancel = 0, so HasFlag(Cancel) is always true.
        /// </summary>
        Cancel=0,
        CreateNew=1,
        Overwrite = 2,
        Upgrade = 4,
        // Upload actions: None, New (keep both) and Replace (overwrite) are the same choices as
        // Cancel, CreateNew and Overwrite; InsertTopVersion puts the upload on top of the existing
        // document as Replace does.
        None = Cancel,
        New = CreateNew,
        Replace = Overwrite,
        InsertTopVersion = Overwrite,
        Create = 8,
        Insert = 16,
        Revert = 32,
        UpdateMetaData = 64
    }
}
