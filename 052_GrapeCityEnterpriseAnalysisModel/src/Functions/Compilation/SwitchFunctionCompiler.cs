/*
 * Type-checks a switch call and derives its result type from position 1. CheckFunctionNode
 * confirms the function name and a minimum of two arguments. CheckArguments runs the descriptor
 * check on position 1, then walks all arguments, requiring Bool conditions and results whose type
 * exactly equals position 1's. CreateResultDescriptor uses that same type as the return type.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    /// <summary>
    /// Compiles switch(condition, result, condition, result, ...[, else]). The result takes the type
    /// of the first result argument.
    /// </summary>
    internal class SwitchFunctionCompiler : FunctionCompiler
    {
        public SwitchFunctionCompiler(
            FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        protected override void CheckFunctionNode(FunctionNode functionNode,ICollection<ExpressionError> compilationErrorList)
        {
            if (functionNode.FunctionName != FunctionName)
            {
                throw new System.InvalidOperationException(
                    $"Function '{FunctionName}' expected, but '{functionNode.FunctionName}' was given.");
            }
            // Unlike In and NotIn, the minimum is passed as the number 2 rather than as text.
            if (functionNode.Arguments.Count < 2)
            {
                compilationErrorList.Add(new ExpressionError(
                    ErrorLevel.Error,
                    functionNode.ParentExpr,
                    ErrorMessages.ArgumentNumberIsTooSmall,
                    FunctionName,
                    2,
                    functionNode.Arguments.Count));
            }
        }

        protected override void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] agrumentCompilationResults,
            IList<ExpressionError> compilationErrorList)
        {
            // Position 1 is read unconditionally, so at least two compiled arguments must be
            // present.
            CheckArgument(arguments[1], compilationErrorList, agrumentCompilationResults[1],
                ArgumentDescriptors[1], false);
            var argument1DataType = agrumentCompilationResults[1].DataType;
            // Trace for switch(c1, r1, r2), length 3: i = 0 is even and not last, so it must be
            // Bool; i = 1 is odd, so it is a result; i = 2 is even but last, so it is checked as
            // the else result against position 1's type.
            for (var i = 0; i < agrumentCompilationResults.Length; i++)
            {
                var eachResult = agrumentCompilationResults[i];
                // Even positions are conditions and must be Bool. Odd positions are results. In
                // switch(c1, "a", c2, "b"), positions 0 and 2 must be Bool, and 1 and 3 must be
                // String. With an odd count the last argument is the else value, checked as a result.
                if (i % 2 == 0 && i != agrumentCompilationResults.Length - 1)
                {
                    // check
                    if (eachResult.DataType != DataType.Bool)
                    {
                        compilationErrorList.Add(new ExpressionError(
                            ErrorLevel.Error,
                            arguments[i],
                            ErrorMessages.ArgumentTypesDiffers));
                    }
                }
                else
                {
                    // result
                    if (eachResult.DataType != argument1DataType)
                    {
                        compilationErrorList.Add(new ExpressionError(
                            ErrorLevel.Error,
                            arguments[i],
                            ErrorMessages.ArgumentTypesDiffers));
                    }
                }
            }
        }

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
        /// Looks at no other result; when mismatches exist, the type still comes from position 1
        /// alone.
        /// </summary>
        private static DataType CalculateReturnType(ExpressionCompilationResult[] compiledArguments)
            => compiledArguments[1].DataType;
    }
}
