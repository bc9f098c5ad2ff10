/*
 * Extension helpers over query tables and columns. One resolves a table's key attributes from the
 * model; the others detect and locate CTE column references inside column items.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    public static class QueryTableExtension
    {
        /// <summary>
        /// Uses primary keys, or unique columns when there are none, each qualified as
        /// BaseEntity.Name; for example, base Orders with key Id gives Orders.Id. An unknown base
        /// entity gives an empty sequence.
        /// </summary>
        public static IEnumerable<string> GetPrimaryKeyFromModel(this QueryTable table, IModelContext model)
        {
            var entity = model.GetEntity(table.BaseEntity);
            if (entity == null)
            {
                return new string[] { };
            }

            var keys = entity.PrimaryKeys;
            if (!keys.Any())
            {
                keys = entity.UniqueColumns;
            }

            return keys.Select(attr => table.BaseEntity + "." + attr.Name);
        }


        public static bool HasCTEColumns(this QueryColumn col)
        {
            return col.QueryItem.HasCTEColumn();
        }

        public static bool HasCTEColumns(this IEnumerable<QueryColumn> cols)
        {
            return cols.Any(c => c.HasCTEColumns());
        }

        /// <summary>
        /// Requires at least one column with a CTE reference, because GetFirstCTEColumn returns
        /// null otherwise.
        /// </summary>
        public static QueryTable GetFirstCTEColumnTable(this IEnumerable<QueryColumn> cols)
        {
            var col = cols.GetFirstCTEColumn();
            return col.Table;
        }

        /// <summary>
        /// Returns the column that an item's own GetFirstCTEColumn finds, which need not be the
        /// outer column itself, scanning items in order. Returns null when no item has one.
        /// </summary>
        public static QueryColumn GetFirstCTEColumn(this IEnumerable<QueryColumn> cols)
        {
            foreach (var col in cols)
            {
                var cteCol = col.QueryItem.GetFirstCTEColumn();
                if (cteCol != null)
                {
                    return cteCol;
                }
            }

            return null;
        }
    }
}
