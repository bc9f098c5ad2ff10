/*
 * Compiles and checks the arguments of aggregate functions on top of the shared FunctionCompiler
 * steps. CompileAgruments turns each argument into an ExpressionCompilationResult, and
 * CheckArguments then reads those results by the same index, so the two arrays must stay aligned.
 * Checks add errors to the shared list and do not stop, so one argument can collect several
 * errors.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    internal class AggregateFunctionCompiler : FunctionCompiler
    {
        internal AggregateFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor) { }

        /// <summary>
        /// Each argument is compiled with a new context built from the same entity and the flag
        /// true. Results keep argument order, and zero arguments give an empty array.
        /// </summary>
        protected override ExpressionCompilationResult[] CompileAgruments(IEntity contextEntity, ArgumentCollection arguments, IList<ExpressionError> compilationErrorList)
        {
            var results = new ExpressionCompilationResult[arguments.Count];

            for (var i = 0; i < arguments.Count; i++)
            {
                results[i] = FunctionCompilerManager.Compile(arguments[i], new ExpressionCompilationContext(contextEntity, true), compilationErrorList);
            }

            return results;
        }

        protected override void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] agrumentCompilationResults, IList<ExpressionError> compilationErrorList)
        {
            base.CheckArguments(arguments, agrumentCompilationResults, compilationErrorList);

            // Only a function named exactly Aggregate (case-sensitive) may take an argument that
            // is already aggregate. Any other name reports NestedAggregate once for each such
            // argument.
            if (FunctionName != "Aggregate")
            {
                for (var i = 0; i < arguments.Count; i++)
                {
                    if (agrumentCompilationResults[i].IsAggregate)
                    {
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.NestedAggregate));
                    }
                }
            }

            // Runs for every function name, so an argument typed Null is reported even when it was
            // also flagged as nested above.
            for (var i = 0; i < arguments.Count; i++)
            {
                if (agrumentCompilationResults[i].DataType == DataType.Null)
                {
                    compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.NullInAggregateFunction));
                }
            }
        }
    }
}
