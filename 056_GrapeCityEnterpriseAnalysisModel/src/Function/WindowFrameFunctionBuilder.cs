/*
 * Compiles the bounds of a window frame into integer constant nodes. After the base builder
 * compiles the arguments, exactly two nodes must remain, and their node names are read as words. A
 * numeric first word followed by PRECEDING or FOLLOWING yields kind code 3 or 4, followed by the
 * count. The fixed phrases CURRENT ROW, UNBOUNDED PRECEDING and UNBOUNDED FOLLOWING yield the
 * single codes 0, 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;


namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    //WindowFrame ( grouping_mode , bound1 [ , bound2 ] ) 
    //grouping_mode: {"Rows" | "Range"}
    //bound1:{"CURRENT ROW" | "UNBOUNDED PRECEDING" | <integer_expression> PRECEDING | <integer_expression> FOLLOWING} 
    //bound2: {"CURRENT ROW" | "UNBOUNDED FOLLOWING" | <integer_expression> PRECEDING | <integer_expression> FOLLOWING}
    class WindowFrameFunctionBuilder : BaseWindowDescriptionFunctionBuilder
    {
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            var result = base.BuildArguments(buildContext, arguments, bFilter);

            var compiled = result.Item1;
            var bctx = result.Item2;
            var tmp = compiled.ToList();

            // Every accepted bound arrives as two words, such as '5' and 'PRECEDING' or 'CURRENT'
            // and 'ROW', so any other count is rejected here.
            if (tmp.Count != 2)
            {
                throw new InvalidOperationException("Invalid argument of funtion " + this.FunctionName);
            }


            var newCompiled = new List<CompileNode>();

            var type = tmp[0].NodeName.ToUpper();
            var boundType = tmp[1].NodeName.ToUpper();
            var p = 0;
            // Example: '5 FOLLOWING' gives the nodes [4, 5]. The parsed count is emitted as its
            // own constant after the kind code, and '5 ROW' throws.
            if(int.TryParse(type, out var n))
            {
                if (boundType.IEquals("PRECEDING"))
                    p = 3;
                else if (boundType.IEquals("FOLLOWING"))
                    p = 4;
                else
                    throw new InvalidOperationException("'" + type + " " +  boundType + "' is not a valid argument of window frame");

                var bounds = BuildNode(new ExpressionItem(p, ExpressionType.Constant));
                newCompiled.Add(bounds);
                var nValue = BuildNode(new ExpressionItem(n, ExpressionType.Constant));
                newCompiled.Add(nValue);

                return (newCompiled, buildContext);
            }
            // Rejoining the two words lets the whole phrase be matched case-insensitively, so a
            // mix such as 'UNBOUNDED ROW' falls through to the exception.
            var temp = type + " " + boundType;
            if (temp.IEquals("CURRENT ROW"))
                p = 0;
            else if (temp.IEquals("UNBOUNDED PRECEDING"))
                p = 1;
            else if (temp.IEquals("UNBOUNDED FOLLOWING"))
                p = 2;
            else
                throw new InvalidOperationException("'" + temp + "' is not a valid argument of window frame");


            var betweenBounds = BuildNode(new ExpressionItem(p, ExpressionType.Constant));
            newCompiled.Add(betweenBounds);


            return (newCompiled, bctx);
        }

        public override string FunctionName => "WindowFrame";

        public WindowFrameFunctionBuilder() : base(new[] { "Rows", "Range" })
        { }
    }
}
