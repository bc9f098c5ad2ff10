/*
 * Finds the relational column an attribute is bound to, through its entity's bound table,
 * returning null when a required link or the table is missing.
 */
using GrapeCity.DataModel.RelationalProvider.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.Enterprise.Server.Semantic.Management.Controls
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "AttributeExtensions.cs")]
    internal static class AttributeExtensions
    {
        public static Column GetAttributeColumn(this Attribute attribute)
        {
            if (attribute == null || attribute.Entity == null || attribute.SemanticModel == null || attribute.Binding == null)
                return null;

            // A direct cast, so a model whose data source view is not relational throws
            // InvalidCastException instead of returning null.
            var dataSourceView = (RelationalDataSourceView)attribute.SemanticModel.DataSourceView;
            Table table = dataSourceView.Tables.Find(attribute.Entity.Binding.Name);
            if (table == null)
                return null;

            return table.Columns.Find(attribute.Binding.Name);
        }
    }
}
