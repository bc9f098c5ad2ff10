/*
 * Builds SQL for EqualTo with NULL-aware rules on top of ComparisonFunctionBuilder. A NULL-typed
 * operand turns the comparison into an IS NULL test on the other operand, and when both operands
 * are nullable the plain equality is widened so that two NULLs also count as equal.
 * OnCalculateIsNullable reports the IS NULL form as not nullable, since an IS NULL test never
 * yields NULL.
 */
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Equal to
    /// </summary>
    internal class EqualToFunctionBuilder : ComparisonFunctionBuilder
    {
        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal EqualToFunctionBuilder(FunctionFormatter formatter)
            : base("EqualTo", formatter)
        {
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            SqlExpressionDescriptor expr = null;

            // arguments[1] is checked first, so with both operands NULL-typed the result is built
            // from arguments[0].
            if (arguments[1].ExpressionReturnType == DataType.Null)
            {
                expr = arguments[0];
            }
            else if (arguments[0].ExpressionReturnType == DataType.Null)
            {
                expr = arguments[1];
            }

            if (expr != null)
            {
                return string.Format("{0} IS NULL", expr.SqlExpression);
            }
            
            // For columns a and b this yields "(a is null and b is null or a = b)" when
            // FormatEqualTo produces "a = b"; AND binds tighter than OR.
            if (arguments.All(d => d.IsNullable))
            {
                return string.Format(
                    "({0} is null and {1} is null or {2})", 
                    arguments[0].SqlExpression,
                    arguments[1].SqlExpression,
                    Formatter.FormatEqualTo(arguments[0].SqlExpression, arguments[1].SqlExpression)
                );
            }

            return Formatter.FormatEqualTo(arguments[0].SqlExpression, arguments[1].SqlExpression);
        }

        protected override bool OnCalculateIsNullable( SqlExpressionDescriptor[] arguments)
        {
            if (arguments[0].ExpressionReturnType == DataType.Null || arguments[1].ExpressionReturnType == DataType.Null )
            {
                return false;
            }

            return base.OnCalculateIsNullable(arguments);
        }
    }
}
