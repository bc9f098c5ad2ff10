/*
 * Extension methods that match semantic-model entities to relational tables and find relations in
 * a data source view. An entity matches a table when the table and schema names parsed from the
 * entity's binding name equal the table's database names. FindRelation applies that test to both
 * ends, adds an ordered column-name comparison, and returns the first relation that fits or null.
 */
namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor
{
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataModel.RelationalProvider.Definition;
    using GrapeCity.DataModel.SemanticModeling.Definition;

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "RelationEditorHelper.cs")]
    internal static class RelationEditorExtensions
    {
        public static Relation FindRelation(this RelationalDataSourceView dataSourceView, Entity sourceEntity, string[] sourceColumns, Entity targetEntity, string[] targetColumns)
        {
            return
                dataSourceView.Relations.FirstOrDefault(
                    x => IsEntityTable(sourceEntity, x.SourceTable) &&
                         IsEntityTable(targetEntity, x.DestinationTable) &&
                         IsRelationColumns(x, sourceColumns, targetColumns));
        }

        private static bool IsEntityTable(Entity entity, Table table)
        {
            var tableName = DbTableName.ParseFromBinding(entity.Binding.Name);
            return table.DbTableName == tableName.TableName && table.DbSchemaName == tableName.SchemaName;
        }

        public static Entity FindEntityByTable(this SemanticModel model, Table table)
        {
            return model.Entities.FirstOrDefault(x => IsEntityTable(x, table));
        }

        private static bool IsRelationColumns(Relation relation, IEnumerable<string> sourceColumns, IEnumerable<string> targetColumns)
        {
            // SequenceEqual compares in order, so the columns {A, B} do not match a relation
            // stored as {B, A}, and the column counts must also agree.
            return sourceColumns.SequenceEqual(relation.SourceColumns.Select(c => c.DbColumnName)) &&
                   targetColumns.SequenceEqual(relation.DestinationColumns.Select(c => c.DbColumnName));
        }
    }
}
