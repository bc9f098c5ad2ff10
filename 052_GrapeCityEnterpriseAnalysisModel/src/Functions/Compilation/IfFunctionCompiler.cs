/*
 * Type-checks an if(condition, whenTrue, whenFalse) call and derives its result type.
 * CheckArguments requires a Bool condition and matching branch types, and accepts a Null branch
 * against any type. CreateResultDescriptor then builds the compiled result, taking its type from
 * CalculateReturnType and its nullable and aggregate flags from the base helpers.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    internal class IfFunctionCompiler : FunctionCompiler
    {
        internal IfFunctionCompiler(
            FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        /// <summary>
        /// Reads positions 0 to 2 directly, so three compiled arguments must be present. Errors are
        /// appended and checking continues, so one call can report both a bad condition and
        /// mismatched branches.
        /// </summary>
        protected override void CheckArguments(
            ArgumentCollection arguments,
            ExpressionCompilationResult[] compiledArguments,
            IList<ExpressionError> compilationErrorList)
        {
            var arg0Result = compiledArguments[0];
            var arg1Result = compiledArguments[1];
            var arg2Result = compiledArguments[2];
            // Anything other than Bool is rejected here, including a Null literal condition.
            if (arg0Result.DataType != DataType.Bool)
            {
                compilationErrorList.Add(new ExpressionError(
                    ErrorLevel.Error, arguments[0], ErrorMessages.ArgumentTypesDiffers));
            }

            // The types must match exactly; a Null literal in one branch takes the other's type.
            // The error is reported on the third argument.
            if (arg1Result.DataType != arg2Result.DataType && arg1Result.DataType != DataType.Null && arg2Result.DataType != DataType.Null)
            {
                compilationErrorList.Add(new ExpressionError(
                    ErrorLevel.Error, arguments[2], ErrorMessages.IfArgumentsDataTypesDiffers));
            }
        }

        /// <summary>
        /// If both branches are Null, CalculateReturnType yields Null: position 1 is Null, so
        /// position 2's type is returned, and that type is also Null.
        /// </summary>
        protected override ExpressionCompilationResult CreateResultDescriptor(
            ExpressionCompilationResult[] compiledArguments,
            IList<ExpressionError> compilationErrorList)
            => new ExpressionCompilationResult(
                compilationErrorList,
                CalculateReturnType(compiledArguments),
                CalculateIsNullable(compiledArguments),
                false,
                CalculateIsAggregate(compiledArguments));

        /// <summary>
        /// Using whenTrue's type works because CheckArguments requires both branches to agree,
        /// unless whenTrue is a Null literal.
        /// </summary>
        private static DataType CalculateReturnType(ExpressionCompilationResult[] compiledArguments)
            => compiledArguments[1].DataType == DataType.Null ? compiledArguments[2].DataType : compiledArguments[1].DataType;
    }
}
