using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Math
{
    /// <summary>
    /// Round
    /// </summary>
    internal class RoundFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal RoundFunctionBuilder(FunctionFormatter formatter)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Round"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // The second argument is the precision as passed; the result keeps the type of the
            // first argument.
            return _formatter.FormatRound(arguments[0].SqlExpression, arguments[1].SqlExpression);
        }

        protected override DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            return arguments[0].ExpressionReturnType;
        }
    }
}
