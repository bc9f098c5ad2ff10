/*
 * Answers questions about a tree of DaxExpressionItem nodes. IsReturnBoolean decides whether an
 * expression yields a boolean. It goes by node type and by operator or function name, and for a
 * column reference by the column's data type in the model context. The three Has… methods each
 * pass a predicate to CheckFunction, which resolves variable and measure references through
 * GetCheckExpression. It then searches the tree depth-first, stops at the first match and reports
 * that function's name. Resolving a measure can rewrite its stored definition, because
 * GetMeasureExpression wraps a body that is not calculate in a calculate call.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
    public static class DaxExpressionChecker
    {
        /// <summary>
        /// Returns false for a null expression or model, and for any node type or name not handled
        /// below.
        /// </summary>
        public static bool IsReturnBoolean(DaxExpressionItem expression, IModelContext model)
        {
            if (expression == null || model == null)
            {
                return false;
            }

            if (expression.Type == DaxExpressionType.Constant)
            {
                // Only text that bool.TryParse accepts counts, e.g. "True" or "false" in any case;
                // "1" gives false.
                return bool.TryParse(expression.Value.ToString(), out bool re);
            }
            else if (expression.Type == DaxExpressionType.Attribute)
            {
                // The column is looked up through its table prefix. A missing entity or attribute
                // means false rather than an error.
                string tableName = expression.GetTableName();
                var entity = model.GetEntity(tableName);
                if (entity == null)
                {
                    return false;
                }

                string columnName = expression.GetAttributeNameWithoutTableName();
                var attr = entity.GetAttribute(columnName);
                if (attr == null)
                {
                    return false;
                }
                return attr.DataType == DataType.Bool;
            }
            else if (expression.Type == DaxExpressionType.BinaryOperator || expression.Type == DaxExpressionType.UnaryOperator)
            {
                // Binary and unary operators are judged only by their symbol being a comparison or
                // logical operator.
                var funName = expression.Value.ToString(); ;
                return DaxFunctionNames.CompareOperators.IsCompareOperators(funName) || DaxFunctionNames.LogicOperators.IsLogicOperators(funName);
            }
            else if (expression.Type == DaxExpressionType.Function)
            {
                var funName = expression.Value.ToString();
                if (DaxFunctionNames.CompareFunctions.IsCompareFunctions(funName) || DaxFunctionNames.LogicFunctions.IsLogicFunctions(funName))
                {
                    return true;
                }
                else if (DaxFunctionNames.ConditionFunction.IsConditionFunction(funName))
                {
                    // A condition function is boolean exactly when its last argument is, checked
                    // recursively. With no arguments LastOrDefault gives null, which yields false.
                    return IsReturnBoolean(expression.Arguments.LastOrDefault(), model);
                }
            }

            return false;
        }

        /// <summary>
        /// True when the node itself, or any node below it after variable and measure resolution,
        /// is an aggregation function. The out name is that function's, or null when nothing
        /// matched.
        /// </summary>
        public static bool HasAggregateFunction(DaxExpressionItem expression, out string checkedFunName)
        {
            var (result, functionName) = CheckFunction(expression, (DaxExpressionItem exp) =>
            {
                var funName = exp.Value.ToString();
                return (exp.Type == DaxExpressionType.Function && DaxFunctionNames.AggregationFunctions.IsAggregationFunction(funName), funName);
            });
            checkedFunName = functionName;
            return result;
        }

        /// <summary>
        /// Same search as HasAggregateFunction, matching window function names instead.
        /// </summary>
        public static bool HasWindowFunction(DaxExpressionItem expression, out string checkedFunName)
        {
            var (result, functionName) = CheckFunction(expression, (DaxExpressionItem exp) =>
            {
                var funName = exp.Value.ToString();
                return (exp.Type == DaxExpressionType.Function && DaxFunctionNames.WindowFunctions.IsWindowFunction(funName), funName);
            });
            checkedFunName = functionName;
            return result;
        }

        /// <summary>
        /// Matches only window functions whose first argument holds a real value. Its text, with
        /// spaces and double quotes trimmed, must not be empty, so a first argument of "" or NULL
        /// does not count.
        /// </summary>
        public static bool HasCombinationWindowFunction(DaxExpressionItem expression, out string checkedFunName)
        {
            var (result, functionName) = CheckFunction(expression, (DaxExpressionItem exp) =>
            {
                var firstArg = exp.Arguments.FirstOrDefault();
                var funName = exp.Value.ToString();
                return (exp.Type == DaxExpressionType.Function && DaxFunctionNames.WindowFunctions.IsWindowFunction(funName) && firstArg.Type != DaxExpressionType.Null && firstArg.Value != null && firstArg.Value != DBNull.Value && !string.IsNullOrEmpty(firstArg.Value.ToString().Trim().Trim('\"')), funName);
            });
            checkedFunName = functionName;
            return result;
        }

        /// <summary>
        /// Replaces a variable or measure reference with its definition, found by walking up the
        /// Parent chain. An unknown variable comes back as a TableName node, which is not a
        /// function and so never matches a predicate.
        /// </summary>
        static DaxExpressionItem GetCheckExpression(DaxExpressionItem expr)
        {
            DaxExpressionItem checkExpr = expr;
            if (expr.Type == DaxExpressionType.VariableName)
            {
                checkExpr = expr.GetVariableExpression(expr.Value.ToString());
            }
            else if (expr.Type == DaxExpressionType.MeasureName)
            {
                // GetMeasureExpression returns null for an unknown measure, which callers treat as
                // no match.
                checkExpr = expr.GetMeasureExpression(expr.Value.ToString());
            }

            return checkExpr;
        }

        /// <summary>
        /// Pre-order search: the resolved node is tested first, then each argument recursively. Any
        /// stops at the first argument whose subtree matches. Because a subtree without a match
        /// always reports a null name, the returned name is null whenever the result is false.
        /// </summary>
        static (bool,string) CheckFunction(DaxExpressionItem expr, Func<DaxExpressionItem, (bool, string)> predicate)
        {
            var checkExpr = expr == null ? null : GetCheckExpression(expr);
            if (checkExpr == null)
            {
                return (false, null);
            }

            // The predicate returns the node's text even when it does not match; that name is kept
            // only on a match.
            var result = predicate(checkExpr);
            if (result.Item1 == true)
            {
                return (result.Item1, result.Item2);
            }

            string checkedFunctionName = null;
            // checkedFunctionName is overwritten by each argument visited, so after Any stops it
            // holds the matching subtree's name.
            return (checkExpr.Arguments.Any(arg =>
            {
                var result = CheckFunction(GetCheckExpression(arg), predicate);
                checkedFunctionName = result.Item2;
                return result.Item1;
            }), checkedFunctionName);
        }
    }
}
