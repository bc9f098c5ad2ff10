/*
 * Builds the SQL for the If function. The formatter receives the condition, then the true value,
 * then the false value. Unlike the other builders here, no fixed return type goes to the base
 * constructor; the type is worked out from the branches at call time.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Conditional
{
    internal class IfFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        internal IfFunctionBuilder(FunctionFormatter formatter)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "If";

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            var conditional = arguments[0];
            var n1 = arguments[1];
            var n2 = arguments[2];
            // Only the condition goes through WrapNullable before formatting. Both branch
            // expressions reach FormatIf as they came in.
            conditional = WrapNullable(conditional);
            return _formatter.FormatIf(conditional.SqlExpression, n1.SqlExpression, n2.SqlExpression);
        }

        protected override DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            // The true branch sets the type. The false branch is read only when that type is
            // Undefined and a third argument exists. For example, Undefined and Int32 give Int32.
            var result = arguments[1].ExpressionReturnType;
            if (result == DataType.Undefined && arguments.Length > 2)
            {
                result = arguments[2].ExpressionReturnType;
            }
            return result;
        }
    }
}
