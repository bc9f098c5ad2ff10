using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Math
{
    /// <summary>
    /// Trunc
    /// </summary>
    internal class TruncFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal TruncFunctionBuilder(FunctionFormatter formatter)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Trunc"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // The second argument is passed through as given; the result keeps the type of the
            // first argument.
            return _formatter.FormatTrunc(arguments[0].SqlExpression, arguments[1].SqlExpression);
        }

        protected override DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            return arguments[0].ExpressionReturnType;
        }
    }
}
