/*
 * Compiles ConcateNate, passed on with the query name Concat and two arguments, and converts every
 * non-string argument to text before concatenation.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

using System.Collections.Generic;
using System.Linq;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class ConcateNateFunctionBuilder : BaseTextFunctionBuilder
    {
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            var (compileNodes, context) = base.BuildArguments(buildContext, arguments, bFilter);
            // Each compiled argument whose DataType is not String becomes the child of a Text
            // node, so (Amount, "x") becomes (Text(Amount), "x"); string nodes pass through
            // unchanged.
            var convertNodes = compileNodes.Select(node =>
            {
                if (node.DataType == DataType.String)
                    return node;

                var textExpress = new ExpressionItem("Text");
                var result = BuildNode(textExpress);
                result.AddChild(node);
                return result;
            }).ToList();

            return (convertNodes, context);

        }

        public ConcateNateFunctionBuilder() : base("ConcateNate", "Concat", 2)
        {
        }
    }
}
