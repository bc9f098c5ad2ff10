/*
 * Formats a three-argument Replace through the dialect FunctionFormatter and returns String, with
 * nullability and aggregation taken from the arguments by the base rules.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    internal class ReplaceFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.String;

        internal ReplaceFunctionBuilder(FunctionFormatter formatter) : base(DataType.String)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Replace"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Arguments are passed in order, so at least three must be present or indexing throws;
            // a nullable argument makes the whole result nullable.
            return _formatter.FormatReplace(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression);
        }
    }
}
