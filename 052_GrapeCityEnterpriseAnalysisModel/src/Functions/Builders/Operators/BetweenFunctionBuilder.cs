using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Between
    /// </summary>
    internal class BetweenFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal BetweenFunctionBuilder(FunctionFormatter formatter)
            : base(DataType.Boolean)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Between"; }
        }

        /// <summary>
        /// Argument order is value, lower bound, upper bound; whether the bounds are inclusive is
        /// left to the formatter.
        /// </summary>
        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatBetween(
                arguments[0].SqlExpression,
                arguments[1].SqlExpression,
                arguments[2].SqlExpression);
        }
    }
}
