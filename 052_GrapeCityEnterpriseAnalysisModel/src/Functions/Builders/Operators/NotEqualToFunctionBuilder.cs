/*
 * Builds SQL for NotEqualTo with NULL-aware rules on top of ComparisonFunctionBuilder. A
 * NULL-typed operand becomes an IS NOT NULL test on the other operand; otherwise the plain
 * inequality is ORed with one extra clause per nullable operand, so that NULL against a non-NULL
 * value counts as not equal.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Not equal to
    /// </summary>
    internal class NotEqualToFunctionBuilder : ComparisonFunctionBuilder
    {
        public NotEqualToFunctionBuilder(FunctionFormatter formatter)
            : base("NotEqualTo", formatter)
        {
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            if (arguments[1].ExpressionReturnType == DataType.Null)
            {
                return string.Format("{0} IS NOT NULL", arguments[0].SqlExpression);
            }
            
            if (arguments[0].ExpressionReturnType == DataType.Null)
            {
                return string.Format("{0} IS NOT NULL", arguments[1].SqlExpression);
            }

            // For nullable a and non-nullable b this gives "(a <> b or a is null and b is not
            // null)" when FormatNotEqualTo produces "a <> b"; with neither nullable the inequality
            // is returned bare, without parentheses.
            var formats = new List<string>
            {
                Formatter.FormatNotEqualTo(arguments[0].SqlExpression, arguments[1].SqlExpression)
            };
            if (arguments[0].IsNullable)
            {
                formats.Add(string.Format("{0} is null and {1} is not null", arguments[0].SqlExpression, arguments[1].SqlExpression));
            }

            if (arguments[1].IsNullable)
            {
                formats.Add(string.Format("{1} is null and {0} is not null", arguments[0].SqlExpression, arguments[1].SqlExpression));
            }

            if( formats.Count == 1) 
                return formats[0];

            return '(' + string.Join(
                " or ", 
                formats.ToArray()) + ')';
        }

        protected override bool OnCalculateIsNullable(SqlExpressionDescriptor[] arguments)
        {
            // The IS NOT NULL form never yields NULL, so the result is declared non-nullable in
            // that case only.
            if (arguments[0].ExpressionReturnType == DataType.Null || arguments[1].ExpressionReturnType == DataType.Null )
            {
                return false;
            }

            return base.OnCalculateIsNullable(arguments);
        }
    }
}
