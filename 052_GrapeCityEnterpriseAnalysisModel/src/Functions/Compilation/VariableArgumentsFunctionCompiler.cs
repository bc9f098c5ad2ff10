/*
 * Checks a parsed function call against a descriptor that allows a range of argument counts. The
 * range runs from a set minimum, 1 unless one is given, up to the number of argument descriptors.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    /// <summary>
    /// 表示变长参数函数编译服务。
    /// </summary>
    internal class VariableArgumentsFunctionCompiler : FunctionCompiler
    {
        /// <summary>
        /// 最小参数的个数。
        /// </summary>
        protected readonly int _minimumArgumentNumbers;

        internal VariableArgumentsFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor, int minArgumentNumber)
            : base(functionCompilerManager, functionDescriptor)
        {
            _minimumArgumentNumbers = minArgumentNumber;
        }

        internal VariableArgumentsFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : this(functionCompilerManager, functionDescriptor, 1)
        { }

        protected override void CheckFunctionNode(FunctionNode functionNode, ICollection<ExpressionError> compilationErrorList)
        {
            // A name mismatch throws InvalidOperationException at once, whereas a bad argument
            // count is only added to compilationErrorList and the check returns normally.
            if (functionNode.FunctionName != FunctionName)
            {
                throw new InvalidOperationException(string.Format("Function '{0}' expected, but '{1}' was given.", FunctionName, functionNode.FunctionName));
            }

            // Both ends are inclusive: with a minimum of 1 and three descriptors, 1 to 3 arguments
            // pass, while 0 or 4 add WrongArgumentNumber with the descriptor count and the actual
            // count.
            if (functionNode.Arguments.Count < _minimumArgumentNumbers || functionNode.Arguments.Count > ArgumentDescriptors.Length)
            {
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, functionNode.ParentExpr, ErrorMessages.WrongArgumentNumber, FunctionName, ArgumentDescriptors.Length, functionNode.Arguments.Count));
            }
        }
    }
}
