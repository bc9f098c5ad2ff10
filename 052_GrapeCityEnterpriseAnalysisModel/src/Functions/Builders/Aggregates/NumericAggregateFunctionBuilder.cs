/*
 * Builds the numeric aggregates Max, Min, SqSum, Sum, SumDistinct, Avg, StDev, StDevP, Var and
 * VarP with one class. The name given at construction selects the FunctionFormatter method that
 * wraps the first argument's SQL. The result type is copied from that argument, and each call
 * counts as an aggregate.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Aggregates
{
    internal class NumericAggregateFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;

        /// <summary>
        /// No return type is passed to the base constructor; OnCalculateReturnDataType supplies it
        /// for each call instead.
        /// </summary>
        internal NumericAggregateFunctionBuilder(string functionName, FunctionFormatter formatter)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName => _functionName;

        /// <summary>
        /// The cases compare against the values of the FunctionNames constants, so the name must
        /// match those exactly: "Avg" works, "Average" does not. Any other name throws
        /// NotSupportedException, and only arguments[0] is read.
        /// </summary>
        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            switch (_functionName)
            {
                case FunctionNames.Max:
                    return _formatter.FormatMax(arguments[0].SqlExpression);

                case FunctionNames.Min:
                    return _formatter.FormatMin(arguments[0].SqlExpression);

                case FunctionNames.SqSum:
                    return _formatter.FormatSqSum(arguments[0].SqlExpression);

                case FunctionNames.Sum:
                    return _formatter.FormatSum(arguments[0].SqlExpression);

                case FunctionNames.SumDistinct:
                    return _formatter.FormatSumDistinct(arguments[0].SqlExpression);

                case FunctionNames.Average:
                    return _formatter.FormatAverage(arguments[0].SqlExpression);

                case FunctionNames.StDev:
                    return _formatter.FormatStDev(arguments[0].SqlExpression);

                case FunctionNames.StDevP:
                    return _formatter.FormatStDevP(arguments[0].SqlExpression);

                case FunctionNames.Var:
                    return _formatter.FormatVar(arguments[0].SqlExpression);

                case FunctionNames.VarP:
                    return _formatter.FormatVarP(arguments[0].SqlExpression);

                default:
                    throw new NotSupportedException($"Function {_functionName} is not supported");
            }
        }

        /// <summary>
        /// Averages, variances and deviations also keep the input type: they report the first
        /// argument's ExpressionReturnType unchanged.
        /// </summary>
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
