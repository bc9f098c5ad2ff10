/*
 * Holds shared dataset enums and string constants: command type, table kind, filter scope,
 * parameter sources, process and result statuses, and union kind.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Explicit numbers keep each member's integer fixed even if members are reordered, which
    /// matters wherever the integer is stored.
    /// </summary>
    public enum CommandType
    {
        Sql = 0,

        Model = 1,
    }

    public enum DatasetTableType
    {
        NativeTable = 0,

        UnionTable = 1,

        CustomSqlTable = 2,
    }

    public enum FilterType
    {
        Table = 0,

        Dataset = 1,
    }

    /// <summary>
    /// These are string constants rather than an enum, and the values contain spaces and mixed
    /// case. Any text compared against them must use the same spelling.
    /// </summary>
    public static class ParameterType
    {
        public const string USER_INPUT = "User Input";

        public const string USER_CONTEXT = "User Context";

        public const string ORGANIZATION_CONTEXT = "Organization Context";

        public const string CONSTANT = "Constant";
    }

    /// <summary>
    /// The numbers do not follow a lifecycle order. Processing is 2, after Finished at 1, and
    /// Initialized and Available come last. Do not renumber by meaning if these values are stored.
    /// </summary>
    internal enum ProcessStatus
    {
        Waiting = 0,

        Finished = 1,

        Processing = 2,

        Failed = 3,

        Initialized = 4,

        Available = 5,
    }

    public enum Status
    {
        Successful = 0,

        Failed = 1,

        Exceptional = 2,
    }

    public enum UnionType
    {
        None = 0,

        Union = 1,

        UnionAll = 2,
    }
}
