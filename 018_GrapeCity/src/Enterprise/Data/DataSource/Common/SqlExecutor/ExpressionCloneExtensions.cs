using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// Deep copies of the parts of a select statement, used by SQLStatementExtensions.Clone.
    /// </summary>
    public static class ExpressionCloneExtensions
    {
        public static IExpression Clone(this IExpression expression)
        {
            switch (expression)
            {
                case null:
                    return null;
                case ColumnExpression c:
                    return new ColumnExpression { ColumnName = c.ColumnName, TableName = c.TableName, Database = c.Database, TableAlias = c.TableAlias, Alias = c.Alias, SubExpressions = CloneList(c.SubExpressions) };
                case FunctionExpression f:
                    return new FunctionExpression { FunctionName = f.FunctionName, SubExpressions = CloneList(f.SubExpressions) };
                case OperationExpression o:
                    return new OperationExpression { Operator = o.Operator, OperationType = o.OperationType, SubExpressions = CloneList(o.SubExpressions) };
                case LiteralValueExpression l:
                    return new LiteralValueExpression { ValueType = l.ValueType, Value = l.Value?.Replace("'", "''"), SubExpressions = CloneList(l.SubExpressions) };
                case ParamExpression p:
                    return new ParamExpression { ParamName = p.ParamName };
                case ListExpression li:
                    return new ListExpression { SubExpressions = CloneList(li.SubExpressions) };
                case BetweenExpression b:
                    return new BetweenExpression { SubExpressions = CloneList(b.SubExpressions) };
                case KeywordExpression k:
                    return new KeywordExpression { Keyword = k.Keyword };
                case SubQueryExpression s:
                    return new SubQueryExpression { Statement = s.Statement?.Clone() };
                case CaseWhenExpression cw:
                    return new CaseWhenExpression
                    {
                        CaseExpression = cw.CaseExpression.Clone(),
                        WhenThenPairs = cw.WhenThenPairs?.Select(p => new WhenThenPair { WhenExpression = p.WhenExpression.Clone(), ThenExpression = p.ThenExpression.Clone() }).ToList(),
                        ElseExpresson = cw.ElseExpresson.Clone()
                    };
                case AssignExpression a:
                    return new AssignExpression { Column = (ColumnExpression)a.Column.Clone(), Value = a.Value.Clone() };
                default:
                    return expression;
            }
        }

        public static GroupbyClause Clone(this GroupbyClause groupby)
        {
            return new GroupbyClause
            {
                Columns = groupby.Columns?.Select(c => ((IExpression)c)?.Clone() as ColumnExpression).ToList(),
                Having = groupby.Having?.Clone()
            };
        }

        public static JoinTable Clone(this JoinTable joinTable)
        {
            return new JoinTable { Table = joinTable.Table?.Clone(), JoinType = joinTable.JoinType, JoinContraints = joinTable.JoinContraints?.Clone() };
        }

        public static OrderbyColumn Clone(this OrderbyColumn orderby)
        {
            return new OrderbyColumn { Column = ((IExpression)orderby.Column)?.Clone() as ColumnExpression, Order = orderby.Order };
        }

        public static TableOrSubquery Clone(this TableOrSubquery table)
        {
            return new TableOrSubquery
            {
                Name = table.Name,
                Database = table.Database,
                Alias = table.Alias,
                IsKeyword = table.IsKeyword,
                SubQueryStatement = table.SubQueryStatement?.Clone(),
                TableValuedFunctionQuery = table.TableValuedFunctionQuery == null ? null : new TableValuedFunctionQuery
                {
                    FunctionExpression = table.TableValuedFunctionQuery.FunctionExpression?.Clone() as FunctionExpression,
                    WithColumnDefs = table.TableValuedFunctionQuery.WithColumnDefs?.ToList()
                }
            };
        }

        private static System.Collections.Generic.IList<IExpression> CloneList(System.Collections.Generic.IList<IExpression> list)
        {
            return list?.Select(e => e?.Clone()).ToList();
        }
    }
}
