namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// SQL helpers in one data-source provider's dialect.
    /// </summary>
    public interface IDataSourceUtility
    {
        /// <summary>
        /// Quotes an identifier the way the provider's SQL expects.
        /// </summary>
        string QuoteName(string name);

        /// <summary>
        /// The quoted name of a table (column null) or of a column of a table.
        /// </summary>
        string GetFullyQualifiedName(string schema, string table, string column = null);

        /// <summary>
        /// The statements that read at most RowCountLimit rows of sql, in the order to try them.
        /// </summary>
        string[] GeneratePreviewSQLs(string sql, int RowCountLimit);
    }
}
