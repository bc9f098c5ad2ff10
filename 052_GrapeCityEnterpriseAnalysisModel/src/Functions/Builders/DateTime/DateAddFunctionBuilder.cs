/*
 * Emits the SQL for the DateAdd function by handing the SQL text of its first three arguments, in
 * order, to the shared FunctionFormatter; the base FunctionBuilder is given DataType.DateTime as
 * the result type.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime
{
    /// <summary>
    /// DateAdd
    /// </summary>
    internal class DateAddFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        public DateAddFunctionBuilder(FunctionFormatter formatter)
            : base(DataType.DateTime)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "DateAdd"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Indexes 0 to 2 are read without a length check, so callers must supply at least
            // three descriptors.
            return _formatter.FormatDateAdd(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression);
        }
    }
}
