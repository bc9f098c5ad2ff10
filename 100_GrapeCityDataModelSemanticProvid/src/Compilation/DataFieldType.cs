namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    using GrapeCity.DataModel.SemanticModeling.Definition;

    /// <summary>
    /// Flags of a compiled data type that tell its shape rather than its kind.
    /// </summary>
    internal static class DataFieldType
    {
        public const DataType None = 0;

        public const DataType Array = (DataType)0x200;
    }
}
