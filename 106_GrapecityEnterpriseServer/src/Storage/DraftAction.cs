using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public enum DocumentOperation
    {
        // Names the import uses for the same outcomes (new document, same version replaced, old
        // or invalid file kept as it is, newer version on top of the existing id); each comes
        // before its member so that ToString keeps writing the member's name.
        Create = Add,
        Add = 0,
        Replace = Update,
        Update = 1,
        /// <summary>
        /// No plug-in handles the document's type.
        /// </summary>
        NotFound = 2,
        ReplaceAndPanic = Ignore,
        Ignore = 3,
        Reuse = Upgrade,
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
