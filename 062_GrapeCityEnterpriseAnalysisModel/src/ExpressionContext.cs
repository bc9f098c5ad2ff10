/*
 * Specialises the base context to expression items; Expressions is the distinct, null-free list in
 * insertion order.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public abstract class ExpressionContext : BaseContext<ExpressionItem>
    {
        public ExpressionContext() { }

        public ExpressionContext(IEnumerable<ExpressionItem> expressions) : base(expressions) { }

        public IEnumerable<ExpressionItem> Expressions => Items;
    }
}
