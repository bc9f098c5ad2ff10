/*
 * Builds a query table that reads straight from a named entity. Its columns sit in the inherited
 * collection, and each added column gets this table as its parent. Its row context holds only its
 * own attribute columns.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class AttributeQueryTable : QueryTable
    {
        private string _entity;

        public AttributeQueryTable(string entity)
        {
            _entity = entity;
        }

        public AttributeQueryTable(string entity, IEnumerable<AttributeColumn> columns)
        {
            _entity = entity;
            AddColumns(columns);
        }

        public override string BaseEntity => _entity;

        /// <summary>
        /// A null or empty name leaves the entity unchanged. Any other name replaces it; the base
        /// method would throw for a different name.
        /// </summary>
        public override void ChangeBaseEntity(string entityName)
        {
            if (!string.IsNullOrEmpty(entityName))
            {
                _entity = entityName;
            }
        }

        public override IEnumerable<QueryColumn> QueryColumns => _queryColumns;

        public override RowContext GetRowContext()
        {
            RowContext context = new RowContext(this);
            return context;
        }
    }
}
