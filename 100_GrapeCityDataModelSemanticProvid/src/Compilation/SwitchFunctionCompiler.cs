/*
 * Compiles a switch-style function whose arguments alternate between conditions and values. The
 * node check throws on a name mismatch, records an error for fewer than two arguments, and records
 * one for an odd argument count unless CheckFilter accepts the node. The argument check requires
 * even-indexed arguments to be Boolean and odd-indexed ones to match the second argument's type,
 * which also becomes the result type.
 */
using System;
using System.Collections.Generic;


using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    internal class SwitchFunctionCompiler : FunctionCompiler
    {
        public SwitchFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
             : base(functionCompilerManager, functionDescriptor)
        {
        }

        protected override void CheckFunctionNode(FunctionNode functionNode,ICollection<ExpressionError> compilationErrorList)
        {
            // A different name means the node belongs to another function, so this throws instead
            // of recording an expression error.
            if (functionNode.FunctionName != this.FunctionName)
            {
                throw new InvalidOperationException(string.Format("Function '{0}' expected, but '{1}' was given.", this.FunctionName, functionNode.FunctionName));
            }

            // With fewer than two arguments there is no condition/value pair, so the count-parity
            // check below is skipped.
            if (functionNode.Arguments.Count < 2)
            {
                compilationErrorList.Add(new ExpressionError(
                    ErrorLevel.Error,
                    functionNode.Expression,
                    ErrorMessages.ArgumentNumberIsTooSmall,
                    this.FunctionName,
                    2,
                    functionNode.Arguments.Count));
                return;
            }

            // Example: three arguments gives 3 % 2 = 1, which records an error unless CheckFilter
            // accepts the node.
            if (functionNode.Arguments.Count % 2 != 0 && !CheckFilter(functionNode))
            {
                compilationErrorList.Add(new ExpressionError(
                    ErrorLevel.Error,
                    functionNode.Expression,
                    ErrorMessages.NotEvenArgumentNumber,
                    this.FunctionName));
            }
        }

        protected override void CheckArguments(
            ArgumentCollection arguments,
            ExpressionCompilationResult[] agrumentCompilationResults,
            IList<ExpressionError> compilationErrorList)
        {
            CheckArgument(
                arguments[1],
                compilationErrorList,
                agrumentCompilationResults[1],
                ArgumentDescriptors[1],
                false);

            // The second argument's type is the reference that every odd-indexed value must match.
            DataType returnDataType = agrumentCompilationResults[1].DataType;

            for (int i = 0; i < agrumentCompilationResults.Length; i++)
            {
                ExpressionCompilationResult argument = agrumentCompilationResults[i];

                // For arguments (c0, v0, c1, v1), c0 and c1 must be Boolean and v1 must share v0's
                // type; v0 is compared with itself and always passes.
                if (i % 2 == 0)
                {
                    if (argument.DataType != DataType.Boolean)
                    {
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.ArgumentTypesDiffers));
                    }
                }
                else if (argument.DataType != returnDataType)
                {
                    compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.ArgumentTypesDiffers));
                }
            }
        }


        protected override ExpressionCompilationResult CreateResultDescriptor(
            ExpressionCompilationResult[] compiledArguments,
            IList<ExpressionError> compilationErrorList)
        {
            return new ExpressionCompilationResult(
                compilationErrorList,
                CalculateReturnType(compiledArguments),
                CalculateIsNullable(compiledArguments),
                false,
                CalculateIsAggregate(compiledArguments));
        }


        private static DataType CalculateReturnType(ExpressionCompilationResult[] compiledArguments)
        {
            // Reads index 1 directly, so it needs at least two compiled arguments.
            return compiledArguments[1].DataType;
        }
    }
}
