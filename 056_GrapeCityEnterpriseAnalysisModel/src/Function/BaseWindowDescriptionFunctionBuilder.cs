/*
 * Builds the description clauses that may appear only inside a window function, such as ordering,
 * partitioning or frame arguments. BuildArguments first checks that the call sits inside an
 * allowed parent function, then defers to the inherited argument compilation. Build wraps the
 * compiled arguments as children of a function node that carries the subclass's FunctionName.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal abstract class BaseWindowDescriptionFunctionBuilder : DaxFunctionBuilder
    {
        /// <summary>
        /// Parent function names accepted by the check; the parameterless constructor uses
        /// WindowFunctions.Names.
        /// </summary>
        protected IEnumerable<string> _parentFunctions;
        public override DataType ReturnDataType => DataType.Numeric;

        protected BaseWindowDescriptionFunctionBuilder(IEnumerable<string> parentFunctions)
        {
            _parentFunctions = parentFunctions;
        }

        protected BaseWindowDescriptionFunctionBuilder()
        {
            _parentFunctions = WindowFunctions.Names;
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {

            var firstArgument = arguments.FirstOrDefault();
            // The first argument's grandparent is the enclosing call; with no arguments
            // FirstOrDefault yields null and the check throws.
            var parentFunction = firstArgument?.Parent?.Parent;
            if(parentFunction == null)
                throw new InvalidOperationException("The function " + FunctionName + " can only use in a window function");

            var temp = parentFunction.Value.ToString();
            // The enclosing call's value text is compared against each allowed name with
            // StringCompareExtersion.IEquals.
            if (!_parentFunctions.Any(fName => StringCompareExtersion.IEquals( fName, temp)))
                throw new InvalidOperationException("The function " + FunctionName + " can only use in a window function");

            return base.BuildArguments(buildContext, arguments, bFilter);
        }

        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            var windowDescriptionExpress = new ExpressionItem(FunctionName, ExpressionType.Function);
            var windowDescriptionCompiled = BuildNode(windowDescriptionExpress);
            windowDescriptionCompiled.AddChildren(arguments);
            return windowDescriptionCompiled;
        }
    }

}
