namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using GrapeCity.DataModel.SemanticModeling.Definition;

    /// <summary>
    /// Sort key over a tree field together with its direction.
    /// </summary>
    internal class SqlSortField
  {
    private readonly SqlExpression _tableTreeField;
    private readonly SortDirection _sortDirection;

    internal SqlSortField(SqlExpression tableTreeField, SortDirection sortDirection)
    {
      this._tableTreeField = tableTreeField;

      // Sorting is only supported over columns, custom columns and functions; other field kinds
      // fail here.
      if (!(_tableTreeField is SqlColumn) && !(_tableTreeField is SqlCustomColumn) && !(_tableTreeField is SqlFunction))
        throw new SqlProviderException("Creation of sort field over field not of the types SqlColumn, SqlCustomColumn or SqlFunction is not supported.");

      _sortDirection = sortDirection;
    }

    /// <summary>
    /// Returns table tree filed over which selection is defined.
    /// </summary>
    public SqlExpression TableTreeField => _tableTreeField;

    /// <summary>
    /// Returns table tree column over which selection is defined.
    /// </summary>
    public SqlColumn TableTreeColumn => this._tableTreeField as SqlColumn;

    /// <summary>
    /// Returns table tree function over which selection is defined.
    /// </summary>
    public SqlFunction TableTreeFunction => _tableTreeField as SqlFunction;

    /// <summary>
    /// Returns direction of the sorting.
    /// </summary>
    public SortDirection SortDirection => _sortDirection;
  }
}
