namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Static and empty here, so it has no members and no instances.
    /// </summary>
    public static partial class TupleArrayUtility
    {
    }
}
