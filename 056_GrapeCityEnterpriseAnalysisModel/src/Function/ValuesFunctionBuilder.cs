/*
 * Compiles Values with exactly one argument. A non-attribute argument is compiled as a table with
 * all of its attributes selected. An attribute name is compiled as its entity carrying that one
 * attribute column, marked distinct, with its columns added to the dimensions. The caller's build
 * context, not the changed one, is returned with the node list.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class ValuesFunctionBuilder: BaseTableFunctionBuilder
    {
        public override string FunctionName => "Values";

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            if (arguments.Count != 1)
                throw new InvalidOperationException($"No overload for function 'Values' takes {arguments.Count} arguments");

            var attribute = arguments[0];
            var newBuildContext = ChangeBuildContext(buildContext, false, true, true);

            CompileNode result = null;
            if (attribute.Type != DaxExpressionType.AttributeName)
            {
                result = BuildTableNode(newBuildContext, attribute);
                if(result == null)
                    throw new InvalidOperationException($"Can not find entity {attribute}.");

                // Attributes are selected on the caller's context, not on the changed one used to
                // compile the table.
                buildContext.SelectAllAttributes(result.QueryTable);
            }
            else
            {
                result = newBuildContext.BuildEntity(attribute);
                var temp = newBuildContext.BuildAttribute(attribute, false);
                result.QueryTable.AddColumn(new AttributeColumn(temp.QueryItem, null));
                
                // Marked distinct so repeated attribute values give a single row.
                result.QueryTable.Distinct = true;

                foreach (var qc in result.QueryTable.QueryColumns)
                    buildContext.Dimension.Add(qc); 
            }

            var resultNodes = BuildNodeList(result);
            
            return (resultNodes, buildContext);
        }
    }
}
