/*
 * Compiles Text, a string-returning function whose declared argument count is two but whose own
 * pre-check also accepts a single argument.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class TextFunctionBuilder: BaseTextFunctionBuilder
    {
        public override GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType ReturnDataType => DataType.String;
        public TextFunctionBuilder() : base("Text", 2)
        {
        }

        protected override void BeforeCheckArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            // Any count other than one or two throws, reporting the number of arguments received.
            if(arguments.Count != 1 && arguments.Count != 2)
                throw new InvalidOperationException($"No overload for function '{FunctionName}' takes {arguments.Count} arguments");
        }
    }
}
