/*
 * Compiles a membership test: the first argument is the value being looked up, and every later
 * argument is a candidate it is compared with. The node check needs at least two arguments. The
 * argument check then holds each candidate to a type rule set by the first argument and adds one
 * error per offending candidate.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    internal class InFunctionCompiler : FunctionCompiler
    {
        internal InFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        protected override void CheckFunctionNode(FunctionNode functionNode, ICollection<ExpressionError> compilationErrorList)
        {
            // A name mismatch means this compiler was handed the wrong node, so it throws instead
            // of recording a user error.
            if (functionNode.FunctionName != FunctionName)
                throw new InvalidOperationException($"Function '{FunctionName}' expected, but '{functionNode.FunctionName}' was given.");
            if (functionNode.Arguments.Count < 2)
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, functionNode.Expression, ErrorMessages.ArgumentNumberIsTooSmall, FunctionName, "2 or more", functionNode.Arguments.Count));
        }
        protected override void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] agrumentCompilationResults, IList<ExpressionError> compilationErrorList)
        {
            // Only the first argument is checked against a descriptor; candidates are checked only
            // against its type.
            CheckArgument(arguments[0], compilationErrorList, agrumentCompilationResults[0], ArgumentDescriptors[0], false);
            var baseDataType = agrumentCompilationResults[0].DataType;

            for (int i = 1; i < agrumentCompilationResults.Length; i++)
            {
                var dataType = agrumentCompilationResults[i].DataType;

                // When the first argument is numeric or null, any numeric-or-null candidate
                // passes, so different numeric types may be mixed.
                if (IsNumericOrNull(baseDataType))
                {
                    if (!IsNumericOrNull(dataType))
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.ArgumentTypesDiffers));
                }
                else
                {
                    // Otherwise a candidate must match the first argument's type exactly or be
                    // Unknown. For example, a Boolean first argument accepts Boolean and Unknown
                    // candidates and flags any other type.
                    if (dataType != DataType.Unknown && dataType != baseDataType)
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.ArgumentTypesDiffers));
                }
            }
        }
    }
}
