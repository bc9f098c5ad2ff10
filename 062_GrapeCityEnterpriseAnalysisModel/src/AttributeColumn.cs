/*
 * Defines a query column built on an attribute expression item, which reports its own entity name
 * as its base entity and clones into a detached copy.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class AttributeColumn : QueryColumn
    {
        public AttributeColumn(string attributeName, string columnName = null)
            : base(new ExpressionItem(attributeName, ExpressionType.Attribute), columnName)
        {
        }

        public AttributeColumn(ExpressionItem queryItem, string columnName = null)
            : base(queryItem, columnName)
        {
        }

        public override string BaseEntity => EntityName;

        /// <summary>
        /// The copy reuses this column's QueryItem but takes the default null column name instead
        /// of this one's, and its Parent is set to null so it starts unattached.
        /// </summary>
        public override QueryColumn CloneColumn()
        {
            var attributeColumn = new AttributeColumn(this.QueryItem);
            attributeColumn.Parent = null;
            return attributeColumn;
        }

        public override bool IsAggregate()
        {
            return base.IsAggregate();
        }
    }
}
