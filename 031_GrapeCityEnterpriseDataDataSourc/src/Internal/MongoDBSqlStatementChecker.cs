/*
 * Decides, by recursive walks over parsed SQL expression trees, whether column lists, WHERE
 * conditions and joins use only the operators, functions and shapes listed in MongoDBConstants.
 * Each single-expression check recurses through its plural helper, and a null node counts as
 * supported. The join check combines shape tests on the statement with table metadata from
 * MongoDBTableManager and, for unrelated tables, the connection's server version. Most checks
 * return false for unsupported input, but a column operation that is neither unary nor binary
 * throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    internal static partial class MongoDBSqlStatementChecker
    {
        /// <summary>
        /// Accepts only a single binary '=' between two column references from different tables,
        /// each matching a joinTables name case-insensitively, e.g. a.id = b.aid; a.x = a.y, a.id =
        /// 5 and a.id = b.aid AND a.k = b.k all return false, the last because its top node is AND.
        /// </summary>
        private static bool IsSupportedJoinConstraint(IExpression expr, IEnumerable<TableOrSubquery> joinTables)
        {
            if (expr is OperationExpression operationExpr &&
                operationExpr.OperationType == OperationType.Binary &&
                operationExpr.Operator == "=")
            {
                var columnExpr1 = operationExpr.SubExpressions[0] as ColumnExpression;
                if (columnExpr1 == null)
                {
                    return false;
                }

                var columnExpr2 = operationExpr.SubExpressions[1] as ColumnExpression;
                if (columnExpr2 == null)
                {
                    return false;
                }

                return !string.Equals(columnExpr1.TableName, columnExpr2.TableName, StringComparison.OrdinalIgnoreCase) &&
                    joinTables.Any(t => t.Name.Equals(columnExpr1.TableName, StringComparison.OrdinalIgnoreCase)) &&
                    joinTables.Any(t => t.Name.Equals(columnExpr2.TableName, StringComparison.OrdinalIgnoreCase));
            }

            return false;
        }

        public static bool IsSupportedColumnExpression(IExpression expr)
        {
            if (expr == null)
            {
                return true;
            }

            switch (expr.Type)
            {
                case ExpressionType.Operation:
                    {
                        var operationExpr = expr as OperationExpression;
                        switch (operationExpr.OperationType)
                        {
                            case OperationType.Unary:
                                // Unary operators are not checked against any list; only their
                                // single operand is.
                                return IsSupportedColumnExpression(operationExpr.SubExpressions[0]);
                            case OperationType.Binary:
                                // A binary operator must be a key of
                                // SupportedMathematicOperations, e.g. a + b, and both operands are
                                // then checked recursively.
                                return MongoDBConstants.SupportedMathematicOperations.Keys.Contains(operationExpr.Operator) &&
                                    IsSupportedColumnExpressions(operationExpr.SubExpressions);
                            // Other operation types raise UNSUPPORTED_COLUMN_EXPRESSION instead of
                            // returning false.
                            default:
                                throw new GcException(GcErrorCode.UNSUPPORTED_COLUMN_EXPRESSION)
                                    .AddInfo("OperationType", operationExpr.OperationType.ToString());
                        }
                    }
                case ExpressionType.Column:
                    {
                        var colExpr = expr as ColumnExpression;
                        // A plain column passes; a column wrapping an expression is judged by its
                        // first sub-expression alone.
                        return !colExpr.IsExpression ||
                            IsSupportedColumnExpression(colExpr.SubExpressions[0]);
                    }
                case ExpressionType.Function:
                    {
                        var funcExpr = expr as FunctionExpression;
                        // Function names match case-insensitively, and only the first argument is
                        // checked, so later arguments are not validated here.
                        return MongoDBConstants.SupportedFunctions.Keys.Contains(funcExpr.FunctionName, StringComparer.OrdinalIgnoreCase) &&
                            IsSupportedColumnExpression(funcExpr.SubExpressions[0]);
                    }
                case ExpressionType.LiteralValue:
                case ExpressionType.List:
                case ExpressionType.Param:
                    return true;
                default:
                    // Any other type, such as a subquery, is unsupported in a column.
                    return false;
            }
        }

        public static bool IsSupportedColumnExpressions(IEnumerable<IExpression> exprs)
        {
            return exprs.All(expr => IsSupportedColumnExpression(expr));
        }

        /// <summary>
        /// Unlike the column check, operators come from SupportedOperators, compared
        /// case-insensitively, with unary and binary forms treated alike, and every sub-expression
        /// of operations, expression columns and functions is checked.
        /// </summary>
        public static bool IsSupportedWhereExpression(IExpression expr)
        {
            if (expr == null)
            {
                return true;
            }

            switch (expr.Type)
            {
                case ExpressionType.Operation:
                    {
                        var operationExpr = expr as OperationExpression;
                        return MongoDBConstants.SupportedOperators.Contains(operationExpr.Operator, StringComparer.OrdinalIgnoreCase) &&
                            IsSupportedWhereExpressions(expr.SubExpressions);
                    }
                case ExpressionType.Column:
                    {
                        var colExpr = expr as ColumnExpression;
                        return !colExpr.IsExpression ||
                            IsSupportedWhereExpressions(expr.SubExpressions);
                    }
                case ExpressionType.Function:
                    {
                        var funcExpr = expr as FunctionExpression;
                        return MongoDBConstants.SupportedFunctions.Keys.Contains(funcExpr.FunctionName, StringComparer.OrdinalIgnoreCase) &&
                            IsSupportedWhereExpressions(funcExpr.SubExpressions);
                    }
                case ExpressionType.LiteralValue:
                case ExpressionType.Param:
                    return true;
                case ExpressionType.List:
                case ExpressionType.SubQuery:
                    // Lists and subqueries pass unless a direct child is an operation, so a list
                    // of literals passes while one holding a + 1 fails; deeper nodes are not
                    // inspected and a null child list is allowed.
                    if (expr.SubExpressions != null && expr.SubExpressions.Any(exp => exp.Type == ExpressionType.Operation))
                    {
                        return false;
                    }

                    return true;
                default:
                    return false;
            }
        }

        public static bool IsSupportedWhereExpressions(IEnumerable<IExpression> exprs)
        {
            return exprs.All(expr => IsSupportedWhereExpression(expr));
        }

        /// <summary>
        /// Requires exactly one join of a supported type, against a named table rather than a
        /// subquery, and a constraint, when present, that IsSupportedJoinConstraint accepts for the
        /// main and joined tables.
        /// </summary>
        public static bool IsSupportedJoinStatement(MongoDBConnectionImpl connection, SelectStatement joinStatement)
        {
            if (joinStatement.JoinTables.Count != 1)
            {
                return false;
            }

            var join = joinStatement.JoinTables.First();
            if (!IsSupportedJoinType(join.JoinType))
            {
                return false;
            }

            TableOrSubquery tableOrSubquery;
            tableOrSubquery = join.Table;
            if (tableOrSubquery.SubQueryStatement != null)
            {
                return false;
            }

            if (join.JoinContraints != null && !IsSupportedJoinConstraint(join.JoinContraints, new TableOrSubquery[] { joinStatement.TableOrSubquery, join.Table }))
            {
                return false;
            }

            // The metadata lookup throws for an unknown table instead of returning false. More
            // than two tables can only come from compound parts, since the join itself names two.
            var tableInfoes = MongoDBTableManager.GetTableInfoes(connection, joinStatement);
            if (tableInfoes.Count > 2)
            {
                return false;
            }

            // A pair where one is a sub-table of the other, e.g. orders joined with orders.items,
            // passes on any server version; any other pair needs at least MongoDBVersion32.
            if (tableInfoes.Count == 2)
            {
                var subTable = tableInfoes.Values.FirstOrDefault(v => v.IsSubTable);
                if (subTable != null && tableInfoes.Values.Any(v => v.TableName.Equals(subTable.ParentTableName, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }

                if (connection._database.GetServerVersion() < MongoDBVersion.MongoDBVersion32)
                {
                    return false;
                }
            }

            // A self-join leaves one entry after case-insensitive de-duplication, so it reaches
            // here without the version test.
            return true;
        }
    }
}
