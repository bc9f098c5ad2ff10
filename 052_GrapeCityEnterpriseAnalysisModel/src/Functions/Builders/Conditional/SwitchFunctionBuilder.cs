using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Conditional
{
    /// <summary>
    /// Builds a searched CASE from alternating condition and result arguments; an odd trailing
    /// argument is the ELSE, without it a row matching no condition gives NULL.
    /// </summary>
    internal class SwitchFunctionBuilder : FunctionBuilder
    {
        public override string FunctionName => "Switch";

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Arguments come in pairs; with 5 arguments 2 pairs are kept and the last is the ELSE.
            var conditions = new SqlExpressionDescriptor[arguments.Length / 2];
            var whenExpressions = new SqlExpressionDescriptor[arguments.Length / 2];

            for (int ii = 0; ii < conditions.Length * 2; ii++)
            {
                // Even positions are conditions and odd positions the results paired with them:
                // arguments 2 and 3 form pair 1.
                if (ii % 2 == 0)
                {
                    conditions[ii / 2] = arguments[ii];
                }
                else
                {
                    whenExpressions[ii / 2] = arguments[ii];
                }
            }

            var whenClauses = new string[conditions.Length];
            for (int ii = 0; ii < conditions.Length; ii++)
            {
                whenClauses[ii] = $"WHEN ({conditions[ii].SqlExpression}) THEN ({whenExpressions[ii].SqlExpression})";
            }

            var elseClause = arguments.Length % 2 == 1 ? $" ELSE ({arguments[^1].SqlExpression})" : "";
            return $"(CASE {string.Join(" ", whenClauses)}{elseClause} END)";
        }

        protected override string FormatString => null;

        /// <summary>
        /// The type is taken from the first result only; the other results are assumed to share it.
        /// </summary>
        protected override DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            return arguments[1].ExpressionReturnType;
        }
    }
}
