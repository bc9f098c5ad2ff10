/*
 * Gathers column references for the SQL optimizer. GetColumnReferences walks an expression tree
 * and yields the column expressions it reaches. SearchAndAddColumns compares a list of wanted
 * names against existing columns, ignoring case, and builds new column expressions for the names
 * that are missing.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize;

internal static class Helper
{
    /// <summary>
    /// Returns only newly built columns and leaves searchIn unchanged. Example: searchIn holds A
    /// (no alias) and B aliased as C, and searchNames is a, B, c. The name a matches A. B is not
    /// found because its column is renamed. c is not found because no column is named c. The result
    /// is B and c.
    /// </summary>
    public static List<ColumnExpression> SearchAndAddColumns(IList<ColumnExpression> searchIn, List<string> searchNames)
    {
        var cols = new List<ColumnExpression>();

        if (searchIn.Any(c => c.ColumnName == "*")) // don't know which columns exist. do nothing here
        {
            return cols;
        }

        // Names that differ only by case are compared once, and Distinct keeps the first spelling
        // it meets.
        foreach (var searching in searchNames.Distinct(StringComparer.InvariantCultureIgnoreCase))
        {
            // A column counts as present only when it exposes its own name unchanged: it has no
            // alias and the names match, or its alias equals its column name. A renamed column
            // never matches, even if its alias equals the searched name.
            if (!searchIn.Any(dbCol => // exist in right columns
                    (string.IsNullOrEmpty(dbCol.Alias) && dbCol.ColumnName.Equals(
                        searching, StringComparison.InvariantCultureIgnoreCase))
                    ||
                    (!string.IsNullOrEmpty(dbCol.Alias) && dbCol.Alias.Equals(
                        dbCol.ColumnName, StringComparison.InvariantCultureIgnoreCase) &&
                    dbCol.ColumnName.Equals(searching, StringComparison.InvariantCultureIgnoreCase))
                    ))
            {
                cols.Add(new ColumnExpression()
                {
                    ColumnName = searching
                });
            }
        }
        return cols;
    }
    /// <summary>
    /// Yields lazily and recursively through operations, functions and expression columns.
    /// Recursive calls use the default asteriskAsColumn of true, so a nested '*' is yielded even
    /// when the caller passed false.
    /// </summary>
    public static IEnumerable<ColumnExpression> GetColumnReferences(IExpression expr, bool asteriskAsColumn = true)
    {
        if (expr == null) yield break;
        switch (expr.Type)
        {
            // Literals and unknown expressions contain no column references.
            case ExpressionType.Unknown:
            case ExpressionType.Literal:
                break;

            case ExpressionType.Operation:
                var opExpr = expr as OperationExpression;
                foreach (var op in opExpr.SubExpressions)
                {
                    foreach (var col in GetColumnReferences(op))
                        yield return col;
                }
                break;

            case ExpressionType.Function:
                foreach (var func in expr.SubExpressions)
                {
                    foreach (var col in GetColumnReferences(func))
                        yield return col;
                }
                break;

            case ExpressionType.Column:
                var colExpr = expr as ColumnExpression;
                if (colExpr.IsExpression)
                {
                    // An expression column contributes only what its first sub-expression
                    // references, not the column itself.
                    foreach (var subcol in GetColumnReferences(colExpr.SubExpressions[0]))
                    {
                        yield return subcol;
                    }
                }
                else if (colExpr.ColumnName == "*")
                {
                    if (asteriskAsColumn) yield return colExpr;
                    break;
                }
                else
                {
                    yield return colExpr;
                }
                break;

            default:
                break;
        }
    }
}
