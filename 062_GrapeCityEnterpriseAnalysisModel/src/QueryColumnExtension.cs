/*
 * Forwards to the column's expression to collect the attributes it references, passing the
 * optional list through unchanged.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public static class QueryColumnExtension
    {
        public static List<ExpressionItem> GetReferencedAttributes(this QueryColumn col, List<ExpressionItem> attrs = null) => col.QueryItem.GetReferencedAttributes(attrs);
    }
}
