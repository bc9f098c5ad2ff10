/*
 * Formats a one-argument Length call through the dialect FunctionFormatter, with an Integer
 * result; DoesNotBeginWith builds it by name to size a Left call.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    internal class LengthFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.Integer;
        internal LengthFunctionBuilder(FunctionFormatter formatter) : base(DataType.Integer)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Length"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Only the first argument is formatted, so at least one is required; any extra
            // arguments still count toward the base nullability and aggregate rules.
            return _formatter.FormatLength(arguments[0].SqlExpression);
        }
    }
}
