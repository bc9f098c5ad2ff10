/*
 * Checks that the arguments of a comparison function have compatible types. CheckArguments runs
 * the base checks and picks the first non-Null argument type as the reference. It then gives that
 * type to any parameter still typed Null. Finally it reports each argument that does not fit the
 * reference type.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    internal class ComparisonFunctionCompiler : FunctionCompiler
    {
        internal ComparisonFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor) : base(functionCompilerManager, functionDescriptor) { }

        protected override void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] agrumentCompilationResults, IList<ExpressionError> compilationErrorList)
        {
            base.CheckArguments(arguments, agrumentCompilationResults, compilationErrorList);

            // Stays Null when every argument result is Null; in that case Null-typed parameters
            // keep the type Null.
            var dataType = DataType.Null;

            foreach (var result in agrumentCompilationResults)
            {
                if (result.DataType == DataType.Null) continue;

                dataType = result.DataType;
                break;
            }

            // A parameter compared with an expression other than an attribute was typed Null (see
            // StructruedQueryGenerator); it takes the type it is compared with, so it is not read as NULL.
            foreach (var argument in arguments)
            {
                // Writes to the parameter object itself, so the new type is seen by every holder
                // of that parameter reference.
                if (argument.Node is ParameterReferenceNode { Parameter: { DataType: DataType.Null } parameter })
                    parameter.DataType = dataType;
            }

            // With a numeric reference, the arguments may differ in numeric type; each one only
            // has to pass IsNumericOrNull.
            if (IsNumericOrNull(dataType))
            {
                for (var i = 0; i < arguments.Count; i++)
                {
                    if (!IsNumericOrNull(agrumentCompilationResults[i].DataType))
                    {
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.InconsistentArgumentTypes));
                    }
                }
            }
            else
            {
                // With a non-numeric reference, every non-Null argument must have exactly the
                // reference type. For example, types Null, T, T pass, while Null, T, U flags only
                // the U argument.
                for (var i = 0; i < arguments.Count; i++)
                {
                    if (agrumentCompilationResults[i].DataType == DataType.Null) continue;

                    if (dataType != agrumentCompilationResults[i].DataType)
                    {
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.InconsistentArgumentTypes));
                    }
                }
            }
        }
    }
}
