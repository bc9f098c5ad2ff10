/*
 * Translates a table-join query model and a list of output fields into a SelectStatement tree.
 * Convert builds the source through ProcessTable, which recursively turns union tables into
 * compound subqueries. It adds join clauses whose conditions ParseJoinConstraintExpression chains
 * with AND, and then maps the fields to columns. When group fields are given, they become a GROUP
 * BY clause and every output field must be Normal or Aggregation. Aggregation names pass through
 * ConvertAggregationFunctionName, and join and union kinds are mapped by switches that throw on
 * unknown values.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager;

public class QueryToSqlConverter
{
    private readonly ILogger<QueryToSqlConverter> _logger;

    public QueryToSqlConverter(ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory?.CreateLogger<QueryToSqlConverter>();
    }

    /// <summary>
    /// Maps "Average" to "AVG" and "Distinct Count" to "COUNT_DISTINCT", case-insensitively; any
    /// other name such as "Sum" is returned unchanged.
    /// </summary>
    private string ConvertAggregationFunctionName(string aggregationName)
    {
        if (aggregationName.Equals("Average", StringComparison.InvariantCultureIgnoreCase))
        {
            return "AVG";
        }
        else if (aggregationName.Equals("Distinct Count", StringComparison.InvariantCultureIgnoreCase))
        {
            return "COUNT_DISTINCT";
        }
        else
        {
            return aggregationName;
        }
    }

    /// <summary>
    /// Returns a SELECT over the first table, with any joins and an optional GROUP BY, whose
    /// columns come from fields.
    /// </summary>
    public SelectStatement Convert(TableJoinQuery tableJoinQuery, IList<DataSetField> fields,
        IList<DataSetField> groupFields)
    {
        var select = new SelectStatement
        {
            Columns = new List<ColumnExpression>()
            {
                new ColumnExpression()
                {
                    ColumnName = "*"
                }
            }
        };
        // Both branches take the first table through ProcessTable; with relations present, each
        // one becomes a JoinTable holding its mapped join type, its processed right table and its
        // AND-chained conditions.
        if ((tableJoinQuery.JoinRelations == null || !tableJoinQuery.JoinRelations.Any()))
        {
            select.TableOrSubquery = ProcessTable(tableJoinQuery.FirstTable);
        }
        else
        {
            select.TableOrSubquery = ProcessTable(tableJoinQuery.FirstTable);
            //处理Join
            select.IsJoin = true;
            select.JoinTables = tableJoinQuery.JoinRelations.Select(jr => new JoinTable()
            {
                JoinType = GetJoinType(jr.JoinType),
                Table = ProcessTable(jr.RightTable),
                JoinContraints = ParseJoinConstraintExpression(jr.Conditions)
            }).ToList();
        }

        //将字段列表转为selectstatement

        List<ColumnExpression> columns = new List<ColumnExpression>();
        // Grouping mode: each group field becomes a table-qualified GROUP BY column, and output
        // fields are checked strictly.
        if (groupFields != null && groupFields.Any())
        {
            var groupColumns = new List<ColumnExpression>();
            foreach (var field in groupFields)
            {
                groupColumns.Add(new ColumnExpression()
                {
                    ColumnName = field.DataField,
                    TableName = field.TableName
                });
            }

            select.Groupby = new GroupbyClause()
            {
                Columns = groupColumns
            };
            foreach (var field in fields)
            {
                // Field types are compared case-insensitively; any type other than Normal or
                // Aggregation throws in this mode.
                if (StringComparer.InvariantCultureIgnoreCase.Equals(field.FieldType, "Normal"))
                {
                    columns.Add(new ColumnExpression() { Alias = field.Name, ColumnName = field.DataField,TableName = field.TableName});
                }
                else if (StringComparer.InvariantCultureIgnoreCase.Equals(field.FieldType, "Aggregation"))
                {
                    // For Name "Total", Aggregation "Average" and DataField "Amount", this yields
                    // a column aliased Total that wraps AVG over Amount, and its outer ColumnName
                    // is left unset.
                    columns.Add(new ColumnExpression()
                    {
                        Alias = field.Name,
                        SubExpressions = new List<IExpression>()
                        {
                            new FunctionExpression
                            {
                                FunctionName = ConvertAggregationFunctionName(field.Aggregation),
                                SubExpressions = new List<IExpression>()
                                {
                                    new ColumnExpression
                                    {
                                        ColumnName = field.DataField,
                                        TableName = field.TableName
                                    }
                                }
                            }
                        }
                    });
                }
                else
                {
                    throw new InvalidOperationException(
                        "In Grouping mode only Normal fields and Aggregation fields can be output.");
                }
            }
        }
        else
        {
            // Without grouping, fields whose type is neither Normal nor Aggregation are left out
            // instead of rejected.
            foreach (var field in fields)
            {
                if (StringComparer.InvariantCultureIgnoreCase.Equals(field.FieldType, "Normal"))
                {
                    columns.Add(new ColumnExpression() { Alias = field.Name, ColumnName = field.DataField, TableName = field.TableName});
                }
                else if (StringComparer.InvariantCultureIgnoreCase.Equals(field.FieldType, "Aggregation"))
                {
                    // Unlike the grouped branch, the outer column here also carries ColumnName set
                    // to the data field, next to the function subexpression.
                    columns.Add(new ColumnExpression()
                    {
                        Alias = field.Name,
                        ColumnName = field.DataField,
                        SubExpressions = new List<IExpression>()
                        {
                            new FunctionExpression
                            {
                                FunctionName = ConvertAggregationFunctionName(field.Aggregation),
                                SubExpressions = new List<IExpression>()
                                {
                                    new ColumnExpression
                                    {
                                        ColumnName = field.DataField,
                                        TableName = field.TableName
                                    }
                                }
                            }
                        }
                    });
                }
            }
        }

        // The starting "*" column is always replaced, so an empty fields list gives an empty
        // column list.
        select.Columns = columns;

        return select;
    }

    /// <summary>
    /// A plain table becomes a named source. A union table becomes a subquery aliased with the
    /// union's name: SELECT * from its first table, compounded with SELECT * from each remaining
    /// table using the one union type. For example, tables A, B and C with UnionAll give A UNION
    /// ALL B UNION ALL C. Recursion handles nested unions, and Tables needs at least one entry.
    /// </summary>
    private TableOrSubquery ProcessTable(TableQuery tableQuery)
    {
        if (tableQuery.TableType == TableType.UnionTable)
        {
            var tableOrSubquery = new TableOrSubquery
            {
                Alias = tableQuery.TableName,
                SubQueryStatement = new SelectStatement
                {
                    Columns = new List<ColumnExpression>()
                    {
                        new ColumnExpression()
                        {
                            ColumnName = "*"
                        }
                    }
                }
            };

            tableOrSubquery.SubQueryStatement.IsCompound = true;
            tableOrSubquery.SubQueryStatement.TableOrSubquery = ProcessTable(tableQuery.Tables[0]);
            tableOrSubquery.SubQueryStatement.CompoundStatements = new List<CompoundSelectStatement>();
            foreach (var statement in tableQuery.Tables.Skip(1))
            {
                tableOrSubquery.SubQueryStatement.CompoundStatements.Add(new CompoundSelectStatement
                {
                    CompoundType = this.GetUnionType(tableQuery.UnionType),
                    Statement = new SelectStatement()
                    {
                        Columns = new List<ColumnExpression>()
                        {
                            new ColumnExpression()
                            {
                                ColumnName = "*"
                            }
                        },
                        TableOrSubquery = ProcessTable(statement)
                    },
                });
            }

            return tableOrSubquery;
        }
        else
        {
            return new TableOrSubquery()
            {
                Name = tableQuery.TableName
            };
        }
    }

    /// <summary>
    /// Left-folds the conditions, so [c1, c2, c3] becomes ((c1 AND c2) AND c3); each operator is
    /// passed through as given, and an empty list returns null.
    /// </summary>
    private IExpression ParseJoinConstraintExpression(List<JoinCondition> conditions)
    {
        OperationExpression joinConditions = null;
        foreach (var condition in conditions)
        {
            var conditionExpression = new OperationExpression()
            {
                OperationType = OperationType.Binary,
                Operator = condition.Operator,
                SubExpressions = new List<IExpression>()
                {
                    new ColumnExpression()
                    {
                        ColumnName = condition.LeftColumn.ColumnName,
                        TableName = condition.LeftColumn.TableName,
                        SubExpressions = null
                    },
                    new ColumnExpression
                    {
                        ColumnName = condition.RightColumn.ColumnName,
                        TableName = condition.RightColumn.TableName,
                        SubExpressions = null
                    }
                }
            };

            if (joinConditions == null)
            {
                joinConditions = conditionExpression;
            }
            else
            {
                joinConditions = new OperationExpression()
                {
                    OperationType = OperationType.Binary,
                    Operator = "AND",
                    SubExpressions = new List<IExpression>()
                    {
                        joinConditions,
                        conditionExpression
                    }
                };
            }
        }

        return joinConditions;
    }

    /// <summary>
    /// Matching is case-insensitive through ToLower, so "LEFT" maps to Left and "full" maps to
    /// FullOuter; any other text throws NotSupportedException.
    /// </summary>
    private JoinType GetJoinType(string joinOperator)
    {
        switch (joinOperator.ToLower())
        {
            case "inner":
                return JoinType.Inner;
            case "left":
                return JoinType.Left;
            case "right":
                return JoinType.Right;
            case "full":
                return JoinType.FullOuter;
            default:
                throw new NotSupportedException("Specified join type unsupported.");
        }
    }

    /// <summary>
    /// Only Union and UnionAll are accepted; any other value throws.
    /// </summary>
    private CompoundType GetUnionType(UnionType unionOperator)
    {
        switch (unionOperator)
        {
            case UnionType.Union:
                return CompoundType.Union;
            case UnionType.UnionAll:
                return CompoundType.UnionAll;
            default:
                throw new InvalidOperationException("Invalid UnionType");
        }
    }
}
