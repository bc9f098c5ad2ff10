/*
 * Bundles expression items that share one query context. Items can be added after construction,
 * and HasCTEColumn reports whether any item's own HasCTEColumn is true.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    //定义分组计算的数据类型
    class MeasureGroup
    {
        List<ExpressionItem> _queryItems;
        QueryContext _queryContext;
        //是否是Order属性对应的数据
        internal bool IsOrder { get; set; }

        internal MeasureGroup(QueryContext context, ExpressionItem queryItem)
        {
            _queryContext = context;
            _queryItems = new List<ExpressionItem>();
            // The single-item constructor goes through Add, so the given item is stored even when
            // it is null.
            Add(queryItem);
        }

        internal MeasureGroup(QueryContext context, System.Collections.Generic.IEnumerable<ExpressionItem> queryItems)
        {
            _queryContext = context;
            // The given items are copied into a new list, so later changes to the source sequence
            // do not reach the group.
            _queryItems = new List<ExpressionItem>(queryItems);
        }

        internal void Add(ExpressionItem item) => _queryItems.Add(item);

        internal System.Collections.Generic.IEnumerable<ExpressionItem> QueryItems => _queryItems;

        internal QueryContext QueryContext => _queryContext;

        internal bool HasCTEColumn()
        {
            // Returns false for an empty group, since Any over no items is false.
            return QueryItems.Any(expr => expr.HasCTEColumn());
        }
    }
}
