/*
 * Compiles the negated membership test with the same rules as the plain one. The node must have at
 * least two arguments, the first being the tested value and the rest candidates. Each candidate is
 * checked against the first argument's type, and each mismatch adds an error instead of stopping
 * compilation.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    internal class NotInFunctionCompiler : FunctionCompiler
    {
        internal NotInFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        protected override void CheckFunctionNode(FunctionNode functionNode, ICollection<ExpressionError> compilationErrorList)
        {
            // A wrong function name is a dispatch error, so it throws; too few arguments is a user
            // error and is only recorded.
            if (functionNode.FunctionName != FunctionName)
                throw new InvalidOperationException($"Function '{FunctionName}' expected, but '{functionNode.FunctionName}' was given.");
            if (functionNode.Arguments.Count < 2)
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, functionNode.Expression, ErrorMessages.ArgumentNumberIsTooSmall, FunctionName, "2 or more", functionNode.Arguments.Count));
        }

        protected override void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] agrumentCompilationResults, IList<ExpressionError> compilationErrorList)
        {
            // The first argument alone is validated against the first descriptor, and its type
            // becomes the reference for the loop.
            CheckArgument(arguments[0], compilationErrorList, agrumentCompilationResults[0], ArgumentDescriptors[0], false);
            var baseDataType = agrumentCompilationResults[0].DataType;

            for (int i = 1; i < agrumentCompilationResults.Length; i++)
            {
                var dataType = agrumentCompilationResults[i].DataType;

                // A numeric-or-null reference accepts any numeric-or-null candidate, so numeric
                // types may mix freely.
                if (IsNumericOrNull(baseDataType))
                {
                    if (!IsNumericOrNull(dataType))
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.ArgumentTypesDiffers));
                }
                else
                {
                    // Any other reference needs an identical candidate type, with Unknown allowed
                    // through; the error points at the offending candidate.
                    if (dataType != DataType.Unknown && dataType != baseDataType)
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.ArgumentTypesDiffers));
                }
            }
        }
    }
}
