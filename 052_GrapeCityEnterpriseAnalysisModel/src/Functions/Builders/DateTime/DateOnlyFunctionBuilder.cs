/*
 * Emits the formatter's date-only form of the first argument and declares the result type
 * DateTime, not a separate date type. Further arguments are not read.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime
{
    internal class DateOnlyFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.DateTime;

        internal DateOnlyFunctionBuilder(FunctionFormatter formatter) :
            base(_returnType)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "DateOnly";

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatDateOnly(arguments[0].SqlExpression);
        }
    }
}
