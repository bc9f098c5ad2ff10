/*
 * Registers DAX aggregate functions and their iterator "X" variants, and compiles an X call into
 * an aggregate calculated column. AggregateFunctionLoader pairs each DAX name with an aggregate
 * name, registering a plain builder and, by default, an X builder whose name gets "X" appended.
 * For an X call, BuildArguments builds the table argument and then every later argument in one
 * changed context, which it also returns. Build then compiles node 1 of that list and wraps it in
 * the aggregate function, marking the result as aggregate with a Double return type.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class AggregateXFunctionBuilder : BaseAggregateFunctionBuilder
    {
        /// <summary>
        /// DAX name as registered, e.g. "SumX".
        /// </summary>
        protected string _functionName;
        /// <summary>
        /// Function name written into the compiled expression, e.g. "Sum" or "Avg".
        /// </summary>
        protected string _aggregateName;

        public override string FunctionName => _functionName;

        /// <summary>
        /// Name shown in argument errors; subclasses may override it.
        /// </summary>
        protected virtual string IteratorFunName => _functionName;
        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            // For AVERAGEX(t, expr) the compiled expr is wrapped as Avg(expr), and its query
            // context travels with the calculated column.
            var (expression, queryContext) = arguments[1].GetCompiledExpresion(buildContext);
            return new CompileNode(new CalculatedColumn(
                new ExpressionItem(_aggregateName, Common.ExpressionType.Function, expression),
                   queryContext, null), ReturnDataType)
            { IsAggregate = true };
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            // Fewer than two arguments are rejected; more than two are accepted and all built
            // below.
            if (arguments.Count < 2)
            {
                throw new InvalidOperationException($"No overload for function '{IteratorFunName}' takes {arguments.Count} arguments");
            }

            var context = ChangeBuildContext(buildContext, false, true, true);
            var tableNode = BuildTableNode(context, arguments[0]);
            // The first argument must resolve to a table node; anything else cannot be iterated.
            if (tableNode.QueryTable == null)
            {
                throw new InvalidOperationException($"No overload for function '{IteratorFunName}' takes the first argument is not a table");
            }
            var columnNodes = new List<CompileNode>();
            foreach (var arg in arguments.Skip(1))
            {
                var node = context.Build(arg, bFilter);

                columnNodes.Add(node);
            }

            return (BuildNodeList(tableNode, columnNodes), context);
        }


        internal AggregateXFunctionBuilder(string functionName, string aggregateName) : base()
        {
            _functionName = functionName;
            _aggregateName = aggregateName;
        }
    }

    internal class AggregateFunctionLoader : FunctionLoader
    {
        internal override void RegisteredFunctions()
        {
            Registered("Sum", "Sum");
            Registered("Count", "Count");
            Registered("Max", "Max");
            Registered("Min", "Min");
            // DAX and aggregate names differ here, so AverageX compiles to Avg and DistinctCountX
            // to CountDistinct.
            Registered("Average", "Avg");
            Registered("DistinctCount", "CountDistinct");
            Registered<ConcateNateXFunctionBuilder>();
            Registered<CountRowsFunctionBuilder>();
        }

        private void Registered(string functionName, string aggregateFunctionName, bool addX = true)
        {
            var builder = new AggregateFunctionBuilder(functionName, aggregateFunctionName);
            Functions.RegisteredFunction(builder);

            // All six calls above use the default, so each gets an X variant too.
            if (!addX)
            {
                return;
            }
            // E.g. "Sum" yields "SumX", still aggregating with "Sum".
            var xBuilder = new AggregateXFunctionBuilder(functionName + "X", aggregateFunctionName);
            Functions.RegisteredFunction(xBuilder);
        }
    }

    abstract class BaseAggregateFunctionBuilder : DaxChangeQueryContextFunctionBuilder
    {
        /// <summary>
        /// Every builder derived from this base reports Double, including Count.
        /// </summary>
        public override GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType ReturnDataType => GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType.Double;
    }
}
