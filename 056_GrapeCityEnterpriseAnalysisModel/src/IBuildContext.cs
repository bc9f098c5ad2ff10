/*
 * Function builders read and modify this shared compile state as they work. It exposes the
 * compiler and data model, an optional base table, compiled nodes stored per DAX expression,
 * filters kept as tables and as raw expressions, and the dimension and grouping contexts.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
#nullable enable
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal interface IBuildContext
    {
        IDaxExpressionBuilder DaxCompiler { get; }
        IModelContext DataModel { get; }

        /// <summary>
        /// Default implementation: true exactly when BaseTable is non-null, which is what
        /// BuildEntity and BuildAttribute branch on before using BaseTable.
        /// </summary>
        public bool OnQueryTable
        {
            get
            {
                return this.BaseTable != null;
            }
        }
        QueryTable? BaseTable { get; }

        /// <summary>
        /// Paired with AddQueryNode to look up and register compiled nodes keyed by their DAX
        /// expression.
        /// </summary>
        CompileNode GetQueryNode(DaxExpressionItem expr);

        void AddQueryNode(DaxExpressionItem expr, CompileNode col);

        QueryContext? GetQueryContext();

        void SetBaseTable(QueryTable baseTable);

        void AddFilter(QueryTable filterTable);

        IReadOnlyList<QueryTable> FilterTables { get; }
        void AddFilter(DaxExpressionItem filter);

        IReadOnlyList<DaxExpressionItem> Filters { get; }

        /// <summary>
        /// Filters are removed by name.
        /// </summary>
        void RemoveFilter(string name);

        ColumnContext? Dimension { get; }

        GroupByContext? GroupDimension { get; }
    }
}
