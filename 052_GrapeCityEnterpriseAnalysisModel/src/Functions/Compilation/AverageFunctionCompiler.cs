/*
 * Compiles average-style aggregates. The argument checks come from AggregateFunctionCompiler, but
 * the return type is fixed.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    internal class AverageFunctionCompiler : AggregateFunctionCompiler
    {
        public AverageFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        /// <summary>
        /// Ignores the argument types and always returns the type declared in the function's return
        /// descriptor.
        /// </summary>
        protected override DataType CalculateReturnType(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            return ReturnDescriptor.DataType;
        }
    }
}
