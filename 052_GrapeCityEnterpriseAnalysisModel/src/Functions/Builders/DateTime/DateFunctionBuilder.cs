/*
 * Emits the SQL for the Date function: OnFormatValue passes the SQL text of the first three
 * arguments, in order, to FunctionFormatter.FormatDate, and the base FunctionBuilder is
 * constructed with DataType.DateTime as the result type.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime
{
    /// <summary>
    /// Date
    /// </summary>
    internal class DateFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.DateTime;

        public DateFunctionBuilder(FunctionFormatter formatter)
            : base(DataType.DateTime)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Date"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // At least three argument descriptors are required; any beyond the third are ignored.
            return _formatter.FormatDate(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression);
        }
    }
}
