/*
 * Holds filter conditions as a distinct list and reads them back as one combined expression.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class FilterContext : ExpressionContext
    {
        public FilterContext() { }
        public FilterContext(ExpressionItem filter) : base(new[] { filter }) { }
        public FilterContext(IEnumerable<ExpressionItem> expressions) : base(expressions) { }

        public void Merge(ExpressionItem filter)
        {
            // Null is dropped here, as the base Merge would also skip it.
            if (filter == null)
            {
                return;
            }

            Merge(new[] { filter });
        }

        public ExpressionItem Filter
        {
            get
            {
                if (!Expressions.Any())
                {
                    return null;
                }
                // A left fold into nested and operators turns [a, b, c] into and(and(a, b), c). A
                // single condition is returned as it is.
                return Expressions.Aggregate(
                    (expr1, expr2) =>
                        new ExpressionItem(
                            "and",
                            ExpressionType.Operator,
                            new[] { expr1, expr2 }));
            }
        }
    }
}
