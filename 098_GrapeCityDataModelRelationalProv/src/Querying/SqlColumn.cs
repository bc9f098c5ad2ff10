/*
 * Wraps a relational column as a SQL expression. Its SQL data type is derived from the column's
 * CLR type, and the column's database name, type and nullability are exposed for query building.
 */
using System;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Querying.Expressing;

namespace GrapeCity.DataModel.RelationalProvider.Querying;

internal class SqlColumn : SqlExpression
{
    private readonly Column _column;

    /// <summary>
    /// column must be non-null. fieldName and isField are passed to the base expression unchanged.
    /// </summary>
    internal SqlColumn(string fieldName, bool isField, Column column)
        : base(fieldName, isField)
    {

        if (column == null)
            throw new ArgumentNullException("column");

        _column = column;

        this.AccessibilityDepth = Int32.MaxValue;
        this.SqlDataType = ExpressionHelper.GetSqlDataType(this._column.Type);
    }

    public Column Column
    {
        get { return _column; }
    }

    public string DbColumnName
    {
        get { return _column.DbColumnName; }
    }

    public LogicalColumn LogicalColumn
    {
        // Null when the wrapped column is not a LogicalColumn.
        get { return _column as LogicalColumn; }
    }

    public Type Type
    {
        get { return _column.Type; }
    }

    public bool IsNullable
    {
        get { return _column.IsNullable; }
    }

    public bool MustUseAlias { get; set; }
}
