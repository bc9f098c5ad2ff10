/*
 * Compiles a one-column aggregate by rewriting it into the iterator form the base builder handles:
 * the column's own table is put in front as the table argument, so the call is built like its X
 * variant over that table and column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    //aggregate with table only filter column

    internal class AggregateFunctionBuilder:AggregateXFunctionBuilder
    {
        internal AggregateFunctionBuilder(string functionName,string aggregateFunction): base(functionName, aggregateFunction)
        {
        }


        /// <summary>
        /// The iterator name is the function name with "X" appended, for example "SUM" gives
        /// "SUMX".
        /// </summary>
        protected override string IteratorFunName => _functionName+"X";

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            // Exactly one argument is accepted, and anything else throws before any rewriting.
            if (arguments.Count != 1)
            {
                throw new InvalidOperationException($"No overload for function '{FunctionName}(<column>)' takes {arguments.Count} arguments");
            }

            var daxExpressionItem = arguments[0];
            if (daxExpressionItem.Type != DaxExpressionType.Column)
            {
                throw new InvalidOperationException("No overload for function '" + FunctionName + "(<column>)' takes " + daxExpressionItem.Type + " argument");
            }
            // The table item takes the column's table name and keeps the column's parent.
            var tableExpression = new DaxExpressionItem(daxExpressionItem.GetTableName(), DaxExpressionType.Table, daxExpressionItem.Parent);
            var newArguments = arguments.ToList();
            // Inserting at index 0 of a copy leaves the caller's list unchanged and puts the table
            // first, then the column.
            newArguments.Insert(0, tableExpression);

            return base.BuildArguments(buildContext, newArguments,bFilter);
        }        
    }
}
