/*
 * Builds the SQL text for a string aggregate function whose result type is NVarChar. The name
 * given to the constructor selects, at format time, which formatter method renders the argument
 * expressions, and every call is reported as an aggregate.
 */
using System;

using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

using DataType = GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Aggregates
{
    internal class StringAggregateFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.NVarChar;

        internal StringAggregateFunctionBuilder(string functionName, FunctionFormatter formatter) 
            : base(DataType.NVarChar) 
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName => _functionName;

        /// <summary>
        /// Returns true for any arguments, including an empty array.
        /// </summary>
        protected override bool OnCalculateIsAggregate(SqlExpressionDescriptor[] arguments)
            => true;

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Only the exact, case-sensitive name AggConcat is handled. It reads the first two
            // argument expressions, so fewer than two arguments throw IndexOutOfRangeException.
            if (_functionName == "AggConcat")
                return _formatter.FormatAggConcat(arguments[0].SqlExpression, arguments[1].SqlExpression);

            // Any other name passes the constructor unchecked and fails only here, when the value
            // is formatted.
            throw new NotSupportedException($"Function {_functionName} is not supported.");
        }
    }
}
