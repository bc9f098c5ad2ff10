/*
 * Function builder registered under the name Aggregate. It supplies the one-placeholder format
 * string {0}, takes its result type from the first argument's type, and reports itself as an
 * aggregate whatever the arguments are.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Aggregates
{
    internal class AggregateFunctionBuilder : FunctionBuilder
    {
        const string _formatString = "{0}";

        public override string FunctionName => "Aggregate";

        protected override string FormatString => _formatString;

        protected override DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            return arguments[0].ExpressionReturnType;
        }

        protected override bool OnCalculateIsAggregate(SqlExpressionDescriptor[] arguments)
        {
            return true;
        }
    }
}
