/*
 * Compiles Find with two arguments and an integer result, handing the arguments to the inherited
 * compilation in reverse order.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class FindFunctionBuilder : BaseTextFunctionBuilder
    {
        public override GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType ReturnDataType => DataType.Integer;
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            // Reversed on a copy so the caller's list is left intact; Find(a, b) is compiled as if
            // written with b first, then a.
            var reverseArgument = arguments.ToList();
            reverseArgument.Reverse();
            return base.BuildArguments(buildContext, reverseArgument, bFilter);
        }

        public FindFunctionBuilder() : base("Find", 2)
        {
        }
    }
}
