/*
 * Emits the formatter's current date and time expression, typed DateTime. The arguments array is
 * never read, so the argument count does not matter here.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime
{
    internal class NowFunctionBuilder : FunctionBuilder
    {
        private const DataType _returnType = DataType.DateTime;
        private readonly FunctionFormatter _formatter;

        public NowFunctionBuilder(FunctionFormatter formatter) :
            base(_returnType)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "Now";

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatNow();
        }
    }
}
