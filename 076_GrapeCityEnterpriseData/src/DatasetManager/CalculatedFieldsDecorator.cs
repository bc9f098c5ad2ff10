/*
 * Builds a dataset's output columns by turning each field definition into a column expression,
 * then projecting the table context onto those columns. ApplyCalculatedFields collects the names
 * of "Normal" fields and passes each field through a chain of processors in the nested class. The
 * first non-null result is used, and the method throws when no processor applies. Aggregation,
 * calculated and category fields are written as one-column SQL select text over a placeholder
 * table, parsed, and retargeted to the context's table. Calculated and category expressions are
 * then rewritten so that references to other non-Normal fields become those fields' own
 * expressions, recursively, until only Normal columns remain.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager;

internal class CalculatedFieldsDecorator
{
    private readonly ILogger<CalculatedFieldsDecorator> _logger;

    public CalculatedFieldsDecorator(ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory?.CreateLogger<CalculatedFieldsDecorator>();
    }

    public TableContext ApplyCalculatedFields(TableContext tableContext, List<DataSetFieldExt> fields,
        GlobalExecuteContext globalContext)
    {
        // Normal fields count as columns the underlying query already produces, and this list
        // decides which column references ParseReference keeps and which it expands.
        var sqlOutputFieldNames = fields.Where(f => f.FieldType.Equals("Normal", StringComparison.InvariantCultureIgnoreCase)).Select(f => f.Name).ToList();
        var allOutputFields = fields.Cast<DataSetField>().ToList();
        var fieldToColumnExpression =
            new FieldToColumnExpression(tableContext.TableIdentifier, sqlOutputFieldNames, allOutputFields, _logger);

        var columns = new List<ColumnExpression>();

        foreach (var field in allOutputFields)
        {
            ColumnExpression col;
            // Each processor returns null for field types it does not handle, so the order of the
            // chain decides which one wins; for example, a "Calculated" field falls through the
            // first three and is built by ProcessCalculatedField.
            col = fieldToColumnExpression.ProcessSchemaColumnField(field)
                  ?? fieldToColumnExpression.ProcessAggregationColumnField(field)
                  ?? fieldToColumnExpression.ProcessSqlExpressionOutputField(field)
                  ?? fieldToColumnExpression.ProcessCalculatedField(field)
                  ?? fieldToColumnExpression.ProcessCategoryColumnField(field)
                  ?? throw new InvalidOperationException("Can't apply calculated fields. Please check query model.");

            columns.Add(col);
        }


        // Columns follow the order of the fields list, and the projection replaces the context's
        // column set with exactly these columns.
        var newTableContext = tableContext.Select(columns.ToList(), globalContext);
        return newTableContext;
    }


    /// <summary>
    /// Holds the table name and field lists shared by every processor during one
    /// ApplyCalculatedFields call.
    /// </summary>
    private class FieldToColumnExpression
    {
        private string _tableContextName;
        private List<string> _sqlOutputFieldNames;
        private List<DataSetField> _allOutputFields;
        private readonly ILogger _logger;

        public FieldToColumnExpression(string tableContextName, List<string> sqlOutputFieldNames, List<DataSetField> allOutputFields, ILogger logger)
        {
            _tableContextName = tableContextName;
            _sqlOutputFieldNames = sqlOutputFieldNames;
            _allOutputFields = allOutputFields;
            _logger = logger;
        }

        public ColumnExpression ProcessSchemaColumnField(DataSetField field)
        {
            if (field.FieldType.Equals("Normal",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                if (!_sqlOutputFieldNames.Contains(field.Name,
                        StringComparer.InvariantCultureIgnoreCase))
                {
                    return CreateColumnExpression(field.Name);
                }
            }

            return null;
        }

        public ColumnExpression ProcessAggregationColumnField(DataSetField field)
        {
            if (field.FieldType.Equals("Aggregation",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                // Returns null when DataField names a Normal field, leaving the field to the
                // processors that follow.
                if (!_sqlOutputFieldNames.Contains(field.DataField,
                        StringComparer.InvariantCultureIgnoreCase))
                {
                    // For aggregation "Sum" on DataField "Amount" with name "Total", the text is
                    // select Sum(Amount) as [Total] from tmp; "tmp" only satisfies the parser, and
                    // the table name is replaced after parsing.
                    return CreateColumnExpressionBySql($"select {field.Aggregation}({field.DataField}) as [{field.Name}] from tmp");
                }
            }

            return null;
        }

        public ColumnExpression ProcessSqlExpressionOutputField(DataSetField field)
        {
            if (field.FieldType.Equals("Normal",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                // This match is case-sensitive, but the names come from the same field list, so a
                // Normal field's own name is always found.
                if (_sqlOutputFieldNames.Contains(field.Name))
                {
                    return CreateColumnExpression(field.Name);
                }
            }

            return null;
        }

        public ColumnExpression ProcessCalculatedField(DataSetField field)
        {
            if (field.FieldType.Equals("Calculated",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                var ret = CreateColumnExpressionBySql(
                    $"select {field.DataField} as [{field.Name}] from tmp");
                // The cast holds because ParseReference returns the parsed root column itself, or
                // another parsed column when the root is a bare reference.
                return (ColumnExpression)ParseReference(ret);
            }

            return null;
        }

        public ColumnExpression ProcessCategoryColumnField(DataSetField field)
        {
            if (field.FieldType.Equals("Category",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                var ret = CreateColumnExpressionBySql(
                    $"select {field.DataField} as [{field.Name}] from tmp");
                return (ColumnExpression)ParseReference(ret);
            }

            return null;
        }

        /// <summary>
        /// Walks the expression tree depth-first and rewrites only leaves, keeping any node that
        /// has sub-expressions and replacing its children in place.
        /// </summary>
        private IExpression ParseReference(IExpression exp)
        {
            if (exp.SubExpressions != null && exp.SubExpressions.Any())
            {
                exp.SubExpressions =
                    exp.SubExpressions.Select(subExp => ParseReference(subExp)).ToList();
                return exp;
            }

            if (exp is ColumnExpression colExp)
            {
                if (_sqlOutputFieldNames.Contains(colExp.ColumnName,
                        StringComparer.InvariantCultureIgnoreCase))
                {
                    return exp;
                }

                // Single throws if the referenced name matches no field, or more than one field,
                // case-insensitively.
                var col = _allOutputFields.Single(f =>
                    f.Name.Equals(colExp.ColumnName, StringComparison.InvariantCultureIgnoreCase));
                // The referenced field's DataField is parsed under the referencing column's alias
                // and then expanded again. With Net = Total - Tax and Total = Price * Qty, where
                // Price, Qty and Tax are Normal, Net ends as Price * Qty - Tax.
                return ParseReference(CreateColumnExpressionBySql($"select {col.DataField} as [{colExp.Alias}] from tmp"));
            }

            return exp;
        }

        private ColumnExpression CreateColumnExpression(string columnName)
        {
            // The empty SubExpressions list makes ParseReference treat this column as a leaf.
            var newCol = new ColumnExpression()
            {
                ColumnName = columnName,
                TableName = _tableContextName,
                SubExpressions = new List<IExpression>()
            };
            return newCol;
        }

        private ColumnExpression CreateColumnExpressionBySql(string sql)
        {
            var parser = new GcSqlParser();
            var parseRes = parser.Parse(sql);
            // Single throws unless the parsed select yields exactly one column.
            var newCol = (parseRes as SelectStatement).Columns.Single();
            newCol.TableName = _tableContextName;
            return newCol;
        }
    }
}
