/*
 * Specialises the base context to query columns; Columns is the distinct, null-free list the base
 * keeps.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public abstract class ColumnContext : BaseContext<QueryColumn>
    {
        public ColumnContext() { }

        public ColumnContext(IEnumerable<QueryColumn> columns) : base(columns) { }

        public IEnumerable<QueryColumn> Columns => Items;
    }
}
