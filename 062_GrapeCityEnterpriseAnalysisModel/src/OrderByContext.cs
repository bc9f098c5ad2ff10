/*
 * Expression context for ordering terms; Columns lists the distinct terms in insertion order.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class OrderByContext : ExpressionContext
    {
        public IEnumerable<ExpressionItem> Columns => Expressions;
    }
}
