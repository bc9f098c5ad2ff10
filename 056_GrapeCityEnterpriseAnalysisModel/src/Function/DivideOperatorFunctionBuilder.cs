/*
 * Builds the compile node for the "/" operator with the arithmetic base builder, then rebuilds its
 * operands so the left one is wrapped in a "Float" function node.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class DivideOperatorFunctionBuilder : ArithmeticOperatorFunctionBuilder
    {
        public DivideOperatorFunctionBuilder() : base("/", "Divide")
        {
        }

        /// <summary>
        /// Lets subclasses reuse this operand rewriting under another operator symbol and function
        /// name.
        /// </summary>
        protected DivideOperatorFunctionBuilder(string op, string functionName) : base(op, functionName)
        {
        }

        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            CompileNode node = base.Build(buildContext, arguments, bFilter);

            // The children are copied before clearing, and only the first two are reattached, so
            // any extra children are dropped.
            var children = node.Children.ToArray();
            node.ClearChild();

            var exItem = new ExpressionItem("Float", ExpressionType.Function);
            var constNode = BuildNode(exItem);
            constNode.AddChild(children[0]);
            node.AddChild(constNode);
            node.AddChild(children[1]);

            return node;
        }
    }
}
