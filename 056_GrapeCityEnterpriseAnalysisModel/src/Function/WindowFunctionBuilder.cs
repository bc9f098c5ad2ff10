/*
 * Compiles a windowed aggregate call into an Over function node. BuildArguments picks or builds a
 * base table in a child context and compiles the remaining arguments in order inside that context.
 * It then appends a True or False constant that records whether the table was omitted while the
 * context already had a query table. Build reads and drops that flag, wraps the leading arguments
 * in the mapped aggregate and attaches the optional PartitionBy, OrderBy and Rows or Range
 * clauses. It then returns either the Over node with its context or a calculated column node.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// Each subclass fixes the public name, the aggregate it maps to, how many leading arguments
    /// feed that aggregate and the result type. A result type of None means the type is taken from
    /// the compiled aggregate.
    /// </summary>
    abstract class WindowFunctionBuilder : BaseWindowFunctionBuilder
    {
        protected string _winFunctionName;
        protected string _queryFunctionName;
        protected int _argumentCount;
        protected DataType _returnType;
        public override string FunctionName => _winFunctionName;

        public override DataType ReturnDataType => _returnType;

        protected WindowFunctionBuilder(string winFunName, string queryFunName, int argumentCount, DataType returnType)
        {
            _winFunctionName = winFunName;
            _queryFunctionName = queryFunName;
            _argumentCount = argumentCount;
            _returnType = returnType;
        }

        /// <summary>
        /// The first argument counts as omitted when it is an error item, null, DBNull, or a string
        /// that is empty after trimming spaces and then double quotes, such as '""'.
        /// </summary>
        private bool IsDefaulatTableArgment(DaxExpressionItem tableExpr)
        {
            if (tableExpr.Type == DaxExpressionType.Error || tableExpr.Value == null || tableExpr.Value == DBNull.Value)
                return true;

            if (tableExpr.Type == DaxExpressionType.String)
                return string.IsNullOrEmpty(tableExpr.Value?.ToString().Trim().Trim('"'));

            return false;
        }

        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            bool addrows = false;

            var tableExpr = arguments.FirstOrDefault();
            var defaultTable = IsDefaulatTableArgment(tableExpr);

            // Rows are added only when the table is omitted and the caller's context already sits
            // on a query table.
            addrows = defaultTable && buildContext.OnQueryTable;

            //子上下文
            var cxt = ChangeBuildContext(buildContext, addrows, true, true);

            if (!addrows)
            {
                if (defaultTable)
                {
                    // When the table is omitted, a clone of the table built for the second
                    // argument becomes the base table. That argument is built again in the loop
                    // below.
                    if (arguments.Count > 1)
                    {
                        var contextBase = cxt.BuildEntity(arguments[1]).QueryTable;
                        //克隆
                        var queryTable = CalculatedTable.CloneTable(contextBase);
                        cxt.SetBaseTable(queryTable);
                    }
                }
                else
                {
                    this.BuildTableNode(cxt, tableExpr);
                }
            }

            //子上下文必须有基表，否则表达式里聚合函数无法生成Aggregation，后续只生成了counter
            if (!cxt.OnQueryTable)
                throw new InvalidOperationException("Window function " + this.FunctionName + " missing base table in context.");

            

            if (addrows)
                cxt.GroupDimension.Clear();
            else
                cxt.GroupDimension.IsEmpty();

            //必须顺序来
            var compiledArguments = new List<CompileNode>();
            // Skip(1) drops the table argument. Each remaining argument is built in cxt, so it
            // sees the child context's base table and grouping.
            foreach (var arg in arguments.Skip(1))
            {
                var child = cxt.Build(arg, bFilter);
                compiledArguments.Add(child);
            }

            // Build consumes this trailing flag and strips it before splitting the remaining nodes
            // into aggregate arguments and clauses.
            compiledArguments.Add(BuildNode(addrows ? ExpressionItem.True : ExpressionItem.False));

            return (compiledArguments, cxt);
        }

        protected CompileNode BuildWindowCalculateFunction(IReadOnlyList<CompileNode> arguments)
        {
            var calfunc = new ExpressionItem(_queryFunctionName, ExpressionType.Function);
            var node = BuildNode(calfunc);
            node.AddChildren(arguments);
            return node;
        }

        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            // Example: for SumW with the nodes [x, OrderBy, Rows, False], bStrict is false,
            // calcArgs is [x], and OrderBy and Rows are left to be matched as clauses.
            var bStrict = arguments.LastOrDefault()?.QueryItem == ExpressionItem.True;
            var tmp = arguments.SkipLast(1).ToList();

            var cxt = buildContext;

            //取前n个参数
            var calcArgs = tmp.Take(_argumentCount).ToList();

            //剩余参数
            tmp = tmp.Skip(_argumentCount).ToList();

            var calfunc = BuildWindowCalculateFunction(calcArgs);
            var holeFunc = BuildNode(new ExpressionItem("Over", ExpressionType.Function));

            // The resolved type is kept per call, so Max, Min, FirstValue, Lead or Lag take the
            // type of each compiled aggregate.
            var returnType = _returnType == DataType.None ? calfunc.DataType : _returnType;
            holeFunc.DataType = returnType;
            holeFunc.AddChild(calfunc);

            //1. partition
            var pba = tmp.Find(node => node.NodeName.IEquals("PartitionBy"));
            // Clauses are found by node name, so their order in the call does not matter. Each
            // clause is taken once, and a duplicate stays in tmp and is rejected below.
            if(pba != null)
            {
                tmp.Remove(pba);
                holeFunc.AddChild(pba);
            }

            //2. OrderBy
            var query = false;
            var orderBy = tmp.Find(node => node.NodeName.IEquals("OrderBy"));
            if(orderBy != null)
            {
                tmp.Remove(orderBy);
                holeFunc.AddChild(orderBy);
                query = true;
            }


            //3. window frame
            var bRowsRange = false;
            var window = tmp.Find(node => node.NodeName.IEquals("Rows") || node.NodeName.IEquals("Range"));
            if (window != null)
            {
                tmp.Remove(window);
                holeFunc.AddChild(window);
                bRowsRange = true;
            }

            if (bRowsRange && !query)
                throw new InvalidOperationException("Must use 'OrderBy' clause in function " + FunctionName + " when using the 'Rows' or 'Range' clause in it");

            if (tmp.Any())
                throw new InvalidOperationException("Invalid parameter '" + string.Join(",", tmp.Select(n => n.NodeName)) + "' in function " + FunctionName);

            // In the add-rows case, the Over node carries the context itself. Otherwise it is
            // compiled against that context and wrapped in a calculated column node.
            if(bStrict == true)
            {
                holeFunc.BuildContext = cxt;
                return holeFunc;
            }

            var (expr, context) = holeFunc.GetCompiledExpresion(cxt);
            var c = new CalculatedColumn(expr, context);

            return BuildNode(c);
        }
    }
}
