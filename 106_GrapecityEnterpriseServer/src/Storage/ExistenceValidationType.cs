namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// What an existence check found for an imported or uploaded document; ExistenceValidationResult
    /// maps each value to the allowed upload actions and the import operation.
    /// </summary>
    public enum ExistenceValidationType
    {
        NewFile,
        ExistingFile,
        NewVersionFile,
        OldVersionFile,
        InvalidFile,
        NotExist = NewFile,
        NotExistModelName
    }
}
