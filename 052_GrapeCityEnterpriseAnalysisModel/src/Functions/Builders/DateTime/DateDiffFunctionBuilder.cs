using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime
{
    /// <summary>
    /// DateDiff
    /// </summary>
    internal class DateDiffFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal DateDiffFunctionBuilder(FunctionFormatter formatter)
            : base(DataType.Int32)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "DateDiff"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // The three arguments are passed in order; the result is always Int32.
            return _formatter.FormatDateDiff(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression);
        }
    }
}
