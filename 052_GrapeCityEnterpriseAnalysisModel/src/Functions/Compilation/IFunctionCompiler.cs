/*
 * Contract for compiling an expression of one named function. Compile receives a context and a
 * list for errors, and returns a compilation result.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    public interface IFunctionCompiler
    {
        string FunctionName { get; }

        ExpressionCompilationResult Compile(
            Expression expression,
            ExpressionCompilationContext context,
            IList<ExpressionError> compilationErrorList);
    }
}
