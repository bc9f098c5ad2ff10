/*
 * Type-checks an In call that tests its first argument against further values. CheckFunctionNode
 * confirms that the node names this function and has at least two arguments. CheckArguments then
 * compares each later argument's type with the first one's. It accepts Null values, and it accepts
 * any types that pass IsNumericOrNull when the first argument does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    internal class InFunctionCompiler : FunctionCompiler
    {
        internal InFunctionCompiler(FunctionCompilerManager functionCompilerManager,
            FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        protected override void CheckFunctionNode(FunctionNode functionNode, 
            ICollection<ExpressionError> compilationErrorList)
        {
            // A name mismatch throws, while the count check below only records an error and lets
            // the method return normally.
            if (functionNode.FunctionName != FunctionName)
            {
                throw new InvalidOperationException(
                    $"Function '{FunctionName}' expected, but '{functionNode.FunctionName}' was given.");
            }

            if (functionNode.Arguments.Count < 2)
            {
                compilationErrorList.Add(new ExpressionError(
                    ErrorLevel.Error,
                    functionNode.ParentExpr,
                    ErrorMessages.ArgumentNumberIsTooSmall,
                    FunctionName,
                    "2 or more",
                    functionNode.Arguments.Count));
            }
        }

        protected override void CheckArguments(ArgumentCollection arguments, 
            ExpressionCompilationResult[] agrumentCompilationResults, 
            IList<ExpressionError> compilationErrorList)
        {
            // Only the first argument goes through CheckArgument; later ones are judged solely
            // against its type.
            CheckArgument(arguments[0], compilationErrorList, agrumentCompilationResults[0], 
                ArgumentDescriptors[0], false);
            var firstArgumentDataType = agrumentCompilationResults[0].DataType;
            for (var i = 1; i < agrumentCompilationResults.Length; i++)
            {
                var argumentResult = agrumentCompilationResults[i];
                var argumentDataType = argumentResult.DataType;
                // Example: if the first type passes IsNumericOrNull, In(x, 1, Null) adds no error,
                // and a later value that fails it is reported at its own position. With any other
                // first type, each later value must equal that type exactly or be Null.
                if (IsNumericOrNull(firstArgumentDataType))
                {
                    if (!IsNumericOrNull(argumentDataType))
                    {
                        compilationErrorList.Add(new ExpressionError(
                            ErrorLevel.Error,
                            arguments[i],
                            ErrorMessages.ArgumentTypesDiffers));
                    }
                }
                else if (argumentDataType != DataType.Null && argumentDataType != firstArgumentDataType)
                {
                    compilationErrorList.Add(new ExpressionError(
                            ErrorLevel.Error,
                            arguments[i],
                            ErrorMessages.ArgumentTypesDiffers));
                }
            }
        }
    }
}
