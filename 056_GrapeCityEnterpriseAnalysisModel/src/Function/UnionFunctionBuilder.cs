/*
 * Compiles Union over either tables or columns. The private BuildNode builds a table union when
 * every argument carries a query table and a column union when every argument carries a query
 * column, and throws on any mix. Build passes a table union on to the inherited table handling and
 * returns a column union directly.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class UnionFunctionBuilder: BaseTableFunctionBuilder
    {
        public override string FunctionName => "Union";
        /// <summary>
        /// Passed to the table or column union; set by the constructor, and UnionAllFunctionBuilder
        /// passes true.
        /// </summary>
        protected bool _unionAll;

        public UnionFunctionBuilder() : this(false)
        {
        }

        public UnionFunctionBuilder(bool bUnionAll)
        {
            _unionAll = bUnionAll;
        }

        CompileNode BuildNode(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            // For an empty argument list All is true, so this branch is taken and the union holds
            // no tables.
            if (arguments.All(node => node.QueryTable != null))
            {
                var unionTable = new UnionTable(arguments.Select(n => n.QueryTable), _unionAll);
                return BuildNode(unionTable);
            }
            if (arguments.All(node => node.QueryColumn != null))
            {
                var queryUnion = new UnionColumns(arguments.Select(node => node.GetCompiledColumnOnBaseTable(buildContext)), null);
                queryUnion.UnionAll = _unionAll;
                var unionNode = BuildNode(queryUnion);
                // The column union takes the data type of its first argument.
                unionNode.DataType = arguments.FirstOrDefault().DataType;
                return unionNode;
            }

            throw new InvalidOperationException("Con not union expression and table");
        }

        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            var unionNode = BuildNode(buildContext, arguments, bFilter);
            if (unionNode.QueryTable == null)
                return unionNode;

            return base.Build(buildContext, BuildNodeList(unionNode), bFilter);
        }
    }
}
