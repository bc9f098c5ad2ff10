/*
 * Compiles calls to a variable-argument function, producing a result that carries the collected
 * errors and fixed trailing flags.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    class WindowFunctionCompiler : VariableArgumentsFunctionCompiler
    {
        internal WindowFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        protected override ExpressionCompilationResult CreateResultDescriptor(ExpressionCompilationResult[] compiledArguments, IList<ExpressionError> compilationErrorList)
        {
            // Return type and nullability come from the compiled arguments; the four trailing
            // flags are constant whatever arguments are passed.
            return new ExpressionCompilationResult(compilationErrorList, CalculateReturnType(compiledArguments),
                CalculateIsNullable(compiledArguments), false, false, false, true);
        }
    }
}
