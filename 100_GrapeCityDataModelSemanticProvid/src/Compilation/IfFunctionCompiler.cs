/*
 * Compiles a three-argument conditional: the first argument is the condition, the next two are the
 * values for true and false. Type problems are added to the shared error list rather than thrown,
 * and the result takes its data type from the branch values.
 */
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    internal class IfFunctionCompiler : FunctionCompiler
    {
        internal IfFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        protected override void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] compiledArguments, IList<ExpressionError> compilationErrorList)
        {
            // Arguments are read by position: index 0 is the condition, 1 the true value and 2 the
            // false value.
            var conditionExpressionCompilationResult = compiledArguments[0];
            var truePartExpressionCompilationResult = compiledArguments[1];
            var falsePartExpressionCompilationResult = compiledArguments[2];
            if (conditionExpressionCompilationResult.DataType != DataType.Boolean)
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[0], ErrorMessages.ArgumentTypesDiffers));
            // The two branch types must be equal exactly. The error is attached to the false
            // branch, arguments[2].
            if (truePartExpressionCompilationResult.DataType != falsePartExpressionCompilationResult.DataType)
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[2], ErrorMessages.IfArgumentsDataTypesDiffers));
        }


        protected override ExpressionCompilationResult CreateResultDescriptor(ExpressionCompilationResult[] compiledArguments, IList<ExpressionError> compilationErrorList)
        {
            return new ExpressionCompilationResult(compilationErrorList, CalculateReturnType(compiledArguments), CalculateIsNullable(compiledArguments), false, CalculateIsAggregate(compiledArguments));
        }

        private static DataType CalculateReturnType(ExpressionCompilationResult[] compiledArguments)
        {
            // The true branch stands for both branches, since CheckArguments requires the two
            // types to match. If they differ, an error is already recorded and the true branch
            // type is still returned.
            return compiledArguments[1].DataType;
        }
    }
}
