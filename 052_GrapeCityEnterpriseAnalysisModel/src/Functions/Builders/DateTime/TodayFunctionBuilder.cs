/*
 * Emits the formatter's current-date expression, typed DateTime. No argument is read, so any
 * number of arguments gives the same SQL.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime
{
    internal class TodayFunctionBuilder : FunctionBuilder
    {
        private const DataType _returnType = DataType.DateTime;
        private readonly FunctionFormatter _formatter;

        internal TodayFunctionBuilder(FunctionFormatter formatter) :
            base(_returnType)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "Today";

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatToday();
        }
    }
}
