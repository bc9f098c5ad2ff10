/*
 * Base for scalar text functions: a subclass supplies a function name, an optional second
 * query-function name and a fixed argument count, and inherits a string return type unless it
 * overrides ReturnDataType.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using DataType = GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class BaseTextFunctionBuilder: DaxScalarFunctionBuilder
    {
        /// <summary>
        /// Fixed count reported through ArgumentsCount, set once by whichever constructor runs.
        /// </summary>
        private readonly int _argumentCount;
        public override DataType ReturnDataType => DataType.String;
        protected override int ArgumentsCount => _argumentCount;

        internal BaseTextFunctionBuilder(string functionName, int argumentsCount) : base(functionName)
        {
            _argumentCount = argumentsCount;
        }

        internal BaseTextFunctionBuilder(string functionName, string queryFunction, int argumentsCount) : base(functionName, queryFunction)
        {
            _argumentCount = argumentsCount;
        }
    }
}
