/*
 * Produces the SQL condition for DoesNotContain, the inverse of the three Contains shapes. A
 * literal becomes a %text% pattern for FormatDoesNotContain, and a Null-typed second argument
 * becomes IS NOT NULL on the first. Any other expression is tested with Find, built through the
 * ExpressionBuilderManager. The result type is Boolean.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    internal class DoesNotContainFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private readonly FunctionFormatter _formatter;
        private readonly LiteralFormatter _literalFormatter;
        private const DataType ReturnType = DataType.Boolean;

        internal DoesNotContainFunctionBuilder(ExpressionBuilderManager builderMgr, FunctionFormatter formatter, LiteralFormatter literalFormatter)
            : base(DataType.Boolean)
        {
            _builderMgr = builderMgr;
            _formatter = formatter;
            _literalFormatter = literalFormatter;
        }

        public override string FunctionName
        {
            get { return "DoesNotContain"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            var literalDescriptor = arguments[1] as SqlLiteralExpressionDescriptor;
            if (literalDescriptor != null)
            {
                var literalValue = literalDescriptor.LiteralValue;
                // Both sides get %, so abc becomes %abc%; FirstOrDefault gives null if Format
                // returns nothing.
                var literal = _literalFormatter.Format(DataType.String, $"%{literalValue}%").FirstOrDefault();

                return _formatter.FormatDoesNotContain(arguments[0].SqlExpression, literal);
            }
            else if (arguments[1].ExpressionReturnType == DataType.Null)
            {
                // The literal check above runs first, so only non-literal Null-typed arguments
                // reach this branch.
                return $"{arguments[0].SqlExpression} IS NOT NULL";
            }
            else
            {
                var findDescriptor = _builderMgr.Build("Find", arguments[0], arguments[1]);

                var findIsZero = _builderMgr.Build("EqualTo", findDescriptor, new SqlLiteralExpressionDescriptor("0", DataType.Integer, false)).SqlExpression;
                // When Find's SQL yields NULL, the = 0 comparison is not true in SQL, so this
                // second test lets such rows count as not containing the text.
                var findIsNull = $"{findDescriptor.SqlExpression} IS NULL";

                // The "or" is wrapped in parentheses, so callers can embed this text without
                // changing its precedence.
                return $"({findIsZero} or {findIsNull})";
            }
        }
    }
}
