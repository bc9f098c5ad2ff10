/*
 * Gathers string constants that name schema collections and schema columns, plus fixed message
 * text for errors and exceptions. A few messages are composite format templates with one {0}
 * placeholder.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common
{
    /// <summary>
    /// Being const, these values are copied into every assembly that references them, so changing
    /// one requires recompiling those callers.
    /// </summary>
    public static class SR
    {
        public const string Tables = "Tables";
        public const string TableName = "TableName";
        public const string Views = "Views";
        public const string Columns = "Columns";
        public const string ColumnName = "ColumnName";
        public const string DataType = "DataType";
        /// <summary>
        /// The value is "Size", not "ColumnSize", so it matches a schema column named Size.
        /// </summary>
        public const string ColumnSize = "Size";
        public const string Path = "Path";
        public const string IsSubTable = "IsSubTable";
        public const string NotSupported = "Not Supported";
        /// <summary>
        /// Formatting with one argument, e.g. "Orders", yields "Orders table does not has any
        /// column."
        /// </summary>
        public const string TableHasNoneColumn = "{0} table does not has any column.";
        public const string ColumnNotExist = "Column({0}) does not exist.";
        public const string CollectionNotExist = "Collection({0}) does not exist.";
        public const string IndexOutOfRangeMessage = "The index passed was outside the range of 0 through System.Data.IDataRecord.FieldCount.";
        public const string NoSuchColumnMessage = "No column with the specified name was found.";
        public const string NetworkError = "Network error.";
        public const string NotSupportedWithMultiSourceConnection = "Not supported with MultiSourceConnection.";
        public const string NotSupportedWithMultiSourceCommand = "Not supported with MultiSourceCommand.";
        public const string BadConnectionString = "Bad connection string.";
        public const string BadCommandText = "Bad command text.";
        public const string CantConnect = "Can't connect to one or more data source.";
        public const string WrongConnectionState = "Wrong connection state.";
    }
}
