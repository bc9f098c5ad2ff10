namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Kinds of data block; table context is the only one.
    /// </summary>
    internal enum DataBlockType
    {
        TableContext,
    }
}
