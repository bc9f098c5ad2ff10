/*
 * Builds a table for the union of its member tables, with the first member as the base; UnionAll
 * defaults to true. Its columns are built on first read from the base table alone and cached. Each
 * column is wrapped as an attribute column that refers to the base column, and the other branches'
 * columns are not read.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class UnionTable : CombinationTable
    {
        public bool UnionAll { get; set; }
        
        public UnionTable(QueryTable mainTable, QueryTable joinTable, bool unionAll = true) : base(mainTable, joinTable)
        {
            UnionAll = unionAll;
        }
        public UnionTable(IEnumerable<QueryTable> joinTables, bool unionAll = true) : base(joinTables)
        {
            UnionAll = unionAll;
        }

        public IEnumerable<QueryTable> UnionTables => AdditionalTables;


        public override IEnumerable<QueryColumn> QueryColumns
        {
            get
            {
                // The cache is reused, so columns added to the base table afterwards are not
                // reflected.
                if (_queryColumns.Any())
                {
                    return _queryColumns;
                }
                else if (BaseTable == null)
                {
                    // An empty array is returned without filling the cache.
                    return new QueryColumn[0];
                }

                var queryColumns = BaseTable.QueryColumns;
                _queryColumns.AddRange(queryColumns.Select(c => new AttributeColumn(new ExpressionItem(c, ExpressionType.Column))));

                return _queryColumns;
            }
        }
    }
}
