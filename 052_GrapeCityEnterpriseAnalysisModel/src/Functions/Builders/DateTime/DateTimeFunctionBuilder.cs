/*
 * Builds a date and time value from five arguments, passed to FormatDateTime by position in the
 * order received. At least five arguments are required; any beyond the fifth are ignored. The
 * result type is declared DateTime.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime
{
    internal class DateTimeFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.DateTime;

        public DateTimeFunctionBuilder(FunctionFormatter formatter) :
            base(_returnType)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "DateTime";

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatDateTime(
                arguments[0].SqlExpression,
                arguments[1].SqlExpression,
                arguments[2].SqlExpression,
                arguments[3].SqlExpression,
                arguments[4].SqlExpression);
        }
    }
}
