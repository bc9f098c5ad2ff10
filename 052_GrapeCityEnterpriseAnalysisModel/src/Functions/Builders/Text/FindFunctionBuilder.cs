/*
 * Formats a two-argument Find call through the dialect FunctionFormatter, with an Integer result.
 * Contains treats a result above 0 as a match, and DoesNotContain treats 0 as no match; both build
 * this by name through the manager.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    internal class FindFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.Integer;
        internal FindFunctionBuilder(FunctionFormatter formatter)
            : base(DataType.Integer)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Find"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Only the first two arguments are formatted; nullability and aggregation still follow
            // every argument through the base rules.
            return _formatter.FormatFind(arguments[0].SqlExpression, arguments[1].SqlExpression);
        }
    }
}
