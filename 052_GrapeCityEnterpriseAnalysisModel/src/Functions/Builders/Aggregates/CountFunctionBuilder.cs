/*
 * Builds the Count and CountDistinct functions with one class. The name given at construction
 * chooses which FunctionFormatter method renders the first argument's SQL. The result type is
 * fixed at BigInt through the base constructor, and every call counts as an aggregate.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Aggregates
{
    internal class CountFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;

        private const DataType _returnType = DataType.BigInt;

        internal CountFunctionBuilder(string functionName, FunctionFormatter formatter)
            : base(_returnType)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName => _functionName;

        protected override bool OnCalculateIsAggregate(SqlExpressionDescriptor[] arguments)
        {
            return true;
        }

        /// <summary>
        /// Only arguments[0] is read. A name other than the two counts passes construction but
        /// throws NotSupportedException here, when the value is formatted.
        /// </summary>
        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            switch (_functionName)
            {
                case FunctionNames.Count:
                    return _formatter.FormatCount(arguments[0].SqlExpression);

                case FunctionNames.CountDistinct:
                    return _formatter.FormatCountDistinct(arguments[0].SqlExpression);

                default:
                    throw new NotSupportedException($"Function {_functionName} is not supported.");
            }
        }
    }
}
