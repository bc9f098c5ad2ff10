/*
 * Produces the SQL condition for Contains and picks one of three shapes by the second argument. A
 * literal search text becomes a pattern formatted by FormatContains. A Null-typed argument becomes
 * an IS NULL test on the first argument, and any other expression becomes Find(...) > 0, built
 * through the ExpressionBuilderManager. The result type is Boolean.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    internal class ContainsFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private readonly FunctionFormatter _formatter;
        private readonly LiteralFormatter _literalFormatter;
        private const DataType ReturnType = DataType.Boolean;

        internal ContainsFunctionBuilder(ExpressionBuilderManager builderMgr, FunctionFormatter formatter, LiteralFormatter literalFormatter)
            : base(DataType.Boolean)
        {
            _builderMgr = builderMgr;
            _formatter = formatter;
            _literalFormatter = literalFormatter;
        }

        public override string FunctionName
        {
            get { return "Contains"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // The literal test runs first, so a literal argument takes the pattern path even if
            // its type is Null.
            var literalDescriptor = arguments[1] as SqlLiteralExpressionDescriptor;
            if (literalDescriptor != null)
            {
                var literalValue = literalDescriptor.LiteralValue;

                // The raw value is wrapped in % on both sides before string formatting, so abc
                // becomes %abc%; FirstOrDefault takes the first formatted text, or null if Format
                // yields none.
                var literal = _literalFormatter.Format(DataType.String, $"%{literalValue}%").FirstOrDefault();

                return _formatter.FormatContains(arguments[0].SqlExpression, literal);
            }
            else if (arguments[1].ExpressionReturnType == DataType.Null)
            {
                return $"{arguments[0].SqlExpression} IS NULL";
            }
            else
            {
                // Find and GreaterThan are looked up by name through the manager, so their dialect
                // formatting applies. Only the combined SQL text is returned; this builder's own
                // type and flags still come from the base hooks.
                var findDescriptor = _builderMgr.Build("Find", arguments[0], arguments[1]);

                var findIsNoneZero = _builderMgr.Build("GreaterThan",
                    findDescriptor,
                    new SqlLiteralExpressionDescriptor("0", DataType.Integer, false));

                return findIsNoneZero.SqlExpression;
            }
        }
    }
}
