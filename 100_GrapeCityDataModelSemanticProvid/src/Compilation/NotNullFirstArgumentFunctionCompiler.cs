/*
 * Compiles a function whose first argument must carry exactly the data type its descriptor
 * declares, in addition to the ordinary argument checks.
 */
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
  internal class NotNullFirstArgumentFunctionCompiler : FunctionCompiler
  {
    public NotNullFirstArgumentFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
        : base(functionCompilerManager, functionDescriptor)
    {
    }

    protected override void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] agrumentCompilationResults, IList<ExpressionError> compilationErrorList)
    {
      base.CheckArguments(arguments, agrumentCompilationResults, compilationErrorList);
      // Runs after the base checks, so a mismatching first argument adds this error on
      // arguments[0] on top of any errors the base already recorded.
      if (agrumentCompilationResults[0].DataType != ArgumentDescriptors[0].DataType)
        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[0], ErrorMessages.ArgumentTypesDiffers));
    }
  }
}
