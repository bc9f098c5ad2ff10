/*
 * Adds one rule on top of the base argument checks: a first argument compiled as a Null literal is
 * an error. The base checks run first, and then this one appends its own error.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    /// <summary>
    /// 引数のcompilerの結果がnullだったらエラー
    /// </summary>
    internal class NotNullFirstArgumentFunctionCompiler : FunctionCompiler
    {
        public NotNullFirstArgumentFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        /// <summary>
        /// Reads position 0 directly, so at least one compiled argument must exist.
        /// </summary>
        protected override void CheckArguments(
            ArgumentCollection arguments,
            ExpressionCompilationResult[] agrumentCompilationResults,
            IList<ExpressionError> compilationErrorList)
        {
            base.CheckArguments(arguments, agrumentCompilationResults, compilationErrorList);
            // Only a Null first argument is reported here; any other type was checked by the base.
            if (agrumentCompilationResults[0].DataType == DataType.Null)
            {
                // Reuses the generic type-mismatch message, attached to the first argument.
                compilationErrorList.Add(new ExpressionError(
                    ErrorLevel.Error, arguments[0], ErrorMessages.ArgumentTypesDiffers));
            }
        }
    }
}
