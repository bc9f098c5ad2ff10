/*
 * Builds the result descriptor for arithmetic functions. The result type comes from the argument
 * types, nullability and aggregate state come from base helpers, and false is always passed
 * between them.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    internal class ArithmeticFunctionCompiler : FunctionCompiler
    {
        internal ArithmeticFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor) { }

        protected override ExpressionCompilationResult CreateResultDescriptor(ExpressionCompilationResult[] agrumentCompilationResults, IList<ExpressionError> compilationErrorList)
        {
            return new ExpressionCompilationResult(compilationErrorList, CalculateReturnType(agrumentCompilationResults),
                CalculateIsNullable(agrumentCompilationResults), false, CalculateIsAggregate(agrumentCompilationResults));
        }

        /// <summary>
        /// Folds the argument types pairwise, so the result is the type with the lowest enum value.
        /// For example, types with values 3, 1 and 2 give 1. Element 0 is read first, so at least
        /// one argument result is required or indexing throws.
        /// </summary>
        private static DataType CalculateReturnType(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            var resultType = agrumentCompilationResults[0].DataType;

            foreach (var result in agrumentCompilationResults)
            {
                resultType = GetHigherPrecedenceType(resultType, result.DataType);
            }

            return resultType;
        }

        /// <summary>
        /// The lower enum value wins; when the two are equal, the second one is returned.
        /// </summary>
        private static DataType GetHigherPrecedenceType(DataType dataType1, DataType dataType2)
        {
            return dataType1 < dataType2 ? dataType1 : dataType2;
        }

    }
}
