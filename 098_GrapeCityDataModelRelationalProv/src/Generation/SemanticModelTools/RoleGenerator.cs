/*
 * Builds a pair of linked navigation roles for each relation that leaves an entity's table. Run
 * finds the entity's table in the relational view and, for each relation with that table as source
 * whose destination table maps to an entity, CreateRoles adds one role to each entity. Names come
 * from table and first-column friendly names, and cardinalities come from unique constraints,
 * relation constraints and column nullability.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.DataModel.SemanticModeling.Definition;
using RDef = GrapeCity.DataModel.RelationalProvider.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    public class RoleGenerator: EntityTool
    {
        protected override void Run(Entity entity)
        {
            SemanticModel semanticModel = entity.SemanticModel;
            var view = (RDef.RelationalDataSourceView)semanticModel.DataSourceView;
            // Relations are kept only when their SourceTable equals this table, so each relation
            // is handled once, from its source side; destination tables with no entity give no
            // roles.
            RDef.Table table = view.Tables.Find(entity.Binding.Name);
            foreach (RDef.Relation relation in view.Relations)
            {
                if (relation.SourceTable == table)
                {
                    Entity relatedEntity = FindEntity(semanticModel.Entities, relation.DestinationTable);
                    if (relatedEntity != null)
                        CreateRoles(relation, entity, relatedEntity);
                }
            }
        }

        private static void CreateRoles(RDef.Relation relation, Entity sourceEntity, Entity destinationEntity)
        {
            var provider = new RelationalDataSourceViewProvider();
            Binding sourceBinding = provider.CreateBinding(relation, RelationEnd.Source);
            Binding destinationBinding = provider.CreateBinding(relation, RelationEnd.Destination);
            // The bindings are passed crossed: the role on the source entity gets the
            // Destination-end binding and the role on the destination entity gets the Source-end
            // binding, so each role is bound to the end it leads to.
            CreateRoles(relation, sourceEntity, destinationBinding, destinationEntity, sourceBinding);
        }

        internal static void CreateRoles(RDef.Relation relation, Entity sourceEntity, Binding sourceBinding, Entity destinationEntity, Binding destinationBinding)
        {
            // Only the first source column is used, so a relation with no source columns throws
            // here. With source table Orders, column CustomerId and destination Customers, the
            // names are "Orders (CustomerId)" on Customers and "CustomerId (Customers)" on Orders.
            string referringColumnNames = relation.SourceColumns[0].FriendlyName;
            string destinationRoleName = string.Format("{0} ({1})", relation.SourceTable.FriendlyName, referringColumnNames);
            // ZeroOrOne only when the source columns exactly form a unique constraint of the
            // source table; otherwise many source rows may point at one destination row.
            Cardinality destinationCardinality = AreUnique(relation.SourceTable.UniqueConstraints, relation.SourceColumns) ? Cardinality.ZeroOrOne : Cardinality.ZeroOrMany;
            Role destinationRole = CreateRole(destinationBinding, destinationRoleName, destinationCardinality);

            string sourceRoleName = string.Format("{0} ({1})", referringColumnNames, relation.DestinationTable.FriendlyName);
            // With no DestinationConstraint the result is ZeroOrMany; otherwise it is One only
            // when a SourceConstraint exists and no source column is nullable, else ZeroOrOne.
            Cardinality sourceCardinality = relation.DestinationConstraint == null ? Cardinality.ZeroOrMany : ((relation.SourceConstraint == null || IsNullable(relation.SourceColumns)) ? Cardinality.ZeroOrOne : Cardinality.One);
            Role sourceRole = CreateRole(sourceBinding, sourceRoleName, sourceCardinality);

            destinationRole.RelatedRole = sourceRole;
            sourceRole.RelatedRole = destinationRole;

            destinationEntity.Fields.Add(destinationRole);
            sourceEntity.Fields.Add(sourceRole);
        }

        private static Role CreateRole(Binding binding, string name, Cardinality cardinality)
        {
            Role role = new Role(name)
            {
                Binding = binding,
                Hidden = false,
                Cardinality = cardinality,
                Linguistics = null,
                ContextualName = RoleContextualName.None,
                Preferred = false,
                PromoteLookup = false,
                ExpandInline = false,
                Recursion = null,
                Description = string.Empty,
            };
            return role;
        }

        /// <summary>
        /// Returns the first entity whose parsed binding name has the table's schema and table
        /// name, or null; every binding is reparsed on each call.
        /// </summary>
        private static Entity FindEntity(IEnumerable<Entity> entities, RDef.Table table)
        {
            return entities
                .Select((entity) => { return new { entity, entityTableName = RDef.DbTableName.ParseFromBinding(entity.Binding.Name) }; })
                .Where(c => c.entityTableName.SchemaName == table.DbSchemaName && c.entityTableName.TableName == table.DbTableName)
                .Select(c => c.entity)
                .FirstOrDefault();
        }

        /// <summary>
        /// A constraint counts only with the same column count and the same columns in the same
        /// order, so a reordered column list is not seen as unique.
        /// </summary>
        private static bool AreUnique(IEnumerable<RDef.UniqueConstraint> constraints, ReadOnlyCollection<RDef.Column> columns)
        {
            foreach (RDef.UniqueConstraint constraint in constraints)
            {
                if (constraint.Columns.Count == columns.Count)
                {
                    bool isConstraint = true;
                    for (int i = 0; i < columns.Count; ++i)
                    {
                        if (constraint.Columns[i] != columns[i])
                        {
                            isConstraint = false;
                            break;
                        }
                    }
                    if (isConstraint)
                        return true;
                }
            }
            return false;
        }

        private static bool IsNullable(IEnumerable<RDef.Column> columns)
        {
            foreach (RDef.Column column in columns)
            {
                if (column.IsNullable)
                    return true;
            }
            return false;
        }
    }
}
