/*
 * Edits a relational semantic model in place: it lists, adds and removes entities, attributes,
 * roles and variations, and merges entity parameters. Entities and column-bound attributes are
 * added through a generator from the factory. Each such insert first snapshots the existing items,
 * limits the generator to items outside that snapshot, and then picks the new item as the one the
 * snapshot lacks. Roles and path-based reference attributes are built by hand from the view's
 * relations and role paths. Removals also drop view tables, relations or columns once no other
 * entity uses them, and nested comparers decide when parameter values, valid values and variation
 * expressions count as equal.
 */
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.Enterprise.Server.Semantic.Core;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
	[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "SemanticModelDataSources.cs")]
	internal class SemanticModelDataSource : ISemanticModelDataSource
	{
		/// <summary>
		/// Returns an empty array for a null entity. With aggregatesOnly set, it keeps an attribute
		/// that is an aggregate itself or that has at least one aggregate variation. The result is
		/// sorted by name into a new array, so changes to it do not reach the entity.
		/// </summary>
		public static ICollection<Attribute> SelectAttributes(Entity entity, bool aggregatesOnly)
		{
			if (entity == null)
				return new Attribute[0];

			IEnumerable<Attribute> attributes = !aggregatesOnly
				? entity.Attributes
				: entity.Attributes.Where(x => x.IsAggregate || x.Variations.Any(y => y.IsAggregate));

			return attributes
					.OrderBy(x => x.Name)
					.ToArray();
		}

		/// <summary>
		/// Adds the pair of roles over the named relation: the named role on entity1 and its
		/// counterpart on entity2, with the cardinalities the relation's keys give, as the model
		/// generator builds them.
		/// </summary>
		public Guid InsertRole(IGeneratorFactory generatorFactory, SemanticModel model, Entity entity1, Entity entity2, string relationName, string name, string description)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			if (entity1 == null || entity2 == null)
			{
				throw new ArgumentException("Both entities of the role should be specified.");
			}
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The role name should be specified.", "name");
			}

			// The cast requires a relational view, and the relation is then looked up by name in
			// that view; an unknown name raises ArgumentException.
			var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
			Relation relation = dataSourceView.Relations.Find(relationName);
			if (relation == null)
			{
				throw new ArgumentException(string.Format("The relation '{0}' was not found.", relationName), "relationName");
			}

			// The entity over the relation's source (referencing) table is the source side.
			bool entity1IsSource = entity1.Binding.Name == dataSourceView.Tables.Find(relation.SourceTable.Name)?.Name
				|| relation.SourceTable == dataSourceView.Tables.Find(entity1.Binding.Name);
			// The binding factory is built over the same view, so both relation bindings below
			// name this relation.
			IBindingFactory bindingFactory = generatorFactory.CreateBindingFactory(dataSourceView);

			// Only the first source column's friendly name goes into the generated role names,
			// even when the relation has several columns.
			string referringColumnNames = relation.SourceColumns[0].FriendlyName;
			// Going back to the source is ZeroOrOne only when some unique constraint of the source
			// table has exactly the source columns in the same order. For example, a foreign key
			// column that is also the whole primary key gives ZeroOrOne, while a plain foreign key
			// gives ZeroOrMany.
			Cardinality toSourceCardinality = AreUnique(relation.SourceTable.UniqueConstraints, relation.SourceColumns) ? Cardinality.ZeroOrOne : Cardinality.ZeroOrMany;
			// Without a destination constraint the role toward the destination is ZeroOrMany. With
			// one, it is One only when a source constraint exists and no source column is
			// nullable; otherwise it is ZeroOrOne.
			Cardinality toDestinationCardinality = relation.DestinationConstraint == null
				? Cardinality.ZeroOrMany
				: ((relation.SourceConstraint == null || relation.SourceColumns.Any(c => c.IsNullable)) ? Cardinality.ZeroOrOne : Cardinality.One);

			// The source entity's role leads to the destination, and the other way round.
			Role sourceRole = new Role(entity1IsSource ? name : string.Format("{0} ({1})", referringColumnNames, relation.DestinationTable.FriendlyName))
			{
				Binding = bindingFactory.CreateRelationBinding(relation.Name, RelationEnd.Destination),
				Cardinality = toDestinationCardinality,
				Description = entity1IsSource ? description : string.Empty
			};
			// The caller's name and description go to the role on entity1, and the other role gets
			// a generated "table (column)" name with an empty description. This holds whichever
			// side entity1 is on.
			Role destinationRole = new Role(entity1IsSource ? string.Format("{0} ({1})", relation.SourceTable.FriendlyName, referringColumnNames) : name)
			{
				Binding = bindingFactory.CreateRelationBinding(relation.Name, RelationEnd.Source),
				Cardinality = toSourceCardinality,
				Description = entity1IsSource ? string.Empty : description
			};
			// Each role points at the other, and RemoveRole and RemoveEntity later follow
			// RelatedRole to find the partner.
			sourceRole.RelatedRole = destinationRole;
			destinationRole.RelatedRole = sourceRole;

			Entity sourceEntity = entity1IsSource ? entity1 : entity2;
			Entity destinationEntity = entity1IsSource ? entity2 : entity1;
			// The role leading to the destination lives on the source entity, and the role leading
			// back lives on the destination entity.
			sourceEntity.Fields.Add(sourceRole);
			destinationEntity.Fields.Add(destinationRole);

			// The returned ID is always that of the role added to entity1.
			return entity1IsSource ? sourceRole.Id : destinationRole.Id;
		}

		/// <summary>
		/// True when any constraint has the same column count and the same columns position by
		/// position, so a constraint on (A, B) does not match columns (B, A). An empty constraint
		/// list gives false.
		/// </summary>
		private static bool AreUnique(IEnumerable<UniqueConstraint> constraints, IList<Column> columns)
		{
			return constraints.Any(constraint => constraint.Columns.Count == columns.Count
				&& constraint.Columns.Select((column, i) => column == columns[i]).All(x => x));
		}

		/// <summary>
		/// The relation is checked before either role leaves its entity. RemoveRelation counts the
		/// roles on role.Entity that use the relation, and that count includes this role itself.
		/// </summary>
		public void RemoveRole(Role role)
		{
			RemoveRelation(role);

			// Primary key in the source table was already deleted.
			// So, related field should be removed as well (more over, now it becomes a calc expression).
			role.RelatedRole.Entity.Fields.Remove(role.RelatedRole);

			role.Entity.Fields.Remove(role); // Relation role is removed
		}

		/// <summary>
		/// Drops the relation from the view only when the role resolves to a relation, no other
		/// role on the same entity binds to it, and the role's binding is a RelationBinding. Roles
		/// on other entities are not counted.
		/// </summary>
		private static void RemoveRelation(Role role)
		{
			var relation = role.GetRelation();
			if (relation == null) return;

			// The count includes this role, so a count above one means another role on the entity
			// still needs the relation.
			int roleReferenceCount = role.Entity.Roles.Count(x => x.Binding.Name == relation.Name);
			if (roleReferenceCount > 1)
				return;

			var bind = role.Binding as RelationBinding;
			if (bind == null)
				return;

			var dsv = (RelationalDataSourceView)role.SemanticModel.DataSourceView;

			dsv.Relations.Remove(relation);
		}

		/// <summary>
		/// Adds an entity over the view's table named by tableId, with its attributes and roles,
		/// through the model generator's entity tools. The entity takes the given name and
		/// description. The regenerated model is returned.
		/// </summary>
		public static SemanticModel InsertEntity(IGeneratorFactory generatorFactory, SemanticModel model, string tableId, string name, string description)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			if (string.IsNullOrEmpty(tableId))
			{
				throw new ArgumentException("The table ID should be specified.", "tableId");
			}
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The entity name should be specified.", "name");
			}

			var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
			Table table = dataSourceView.Tables.Find(tableId);
			if (table == null)
			{
				throw new ArgumentException(string.Format("The table '{0}' was not found.", tableId), "tableId");
			}

			IBindingFactory bindingFactory = generatorFactory.CreateBindingFactory(dataSourceView);
			// This snapshot is how the new entity is told apart once the generator has run.
			var existingEntities = model.Entities.ToList();

			// The generator's tools touch only the new entity, so the rest of the model is kept
			// as it is.
			ISemanticModelGenerator generator = generatorFactory.CreateSemanticModelGenerator(dataSourceView, GeneratorScope.Entity);
			generator.RestrictEntities(x => !existingEntities.Contains(x));
			// GenerateUnits returns the model to keep using, so callers must take the returned
			// model rather than the one they passed in.
			model = generator.GenerateUnits(model, new ISemanticModelUnitDescription[] { new EntityDescription(bindingFactory.CreateBinding(table)) });

			// First throws if the generator added no entity for the table.
			Entity entity = model.Entities.First(x => !existingEntities.Contains(x));
			entity.Name = name;
			entity.Description = description;
			return model;
		}

		/// <summary>
		/// Adds an attribute bound to the named column of the entity's table, through the model
		/// generator. The attribute takes the given name and description. The regenerated model is
		/// returned.
		/// </summary>
		public static SemanticModel InsertAttribute(IGeneratorFactory generatorFactory, SemanticModel model, string entityId, string columnName, string name, string description)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			if (string.IsNullOrEmpty(columnName))
			{
				throw new ArgumentException("The column name should be specified.", "columnName");
			}
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The attribute name should be specified.", "name");
			}

			// A non-GUID entityId raises ArgumentException inside ResolveItem.
			Entity entity = ResolveItem<Entity>(model, entityId);
			var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
			IBindingFactory bindingFactory = generatorFactory.CreateBindingFactory(dataSourceView);
			// This snapshot lets the attribute the generator adds be found by difference
			// afterwards.
			var existingAttributes = entity.Attributes.ToList();

			ISemanticModelGenerator generator = generatorFactory.CreateSemanticModelGenerator(dataSourceView, GeneratorScope.Attribute);
			// Both restrictions keep the generator from changing other entities or this entity's
			// existing attributes.
			generator.RestrictEntities(x => x == entity);
			generator.RestrictAttributes(x => !existingAttributes.Contains(x));
			model = generator.GenerateUnits(model, new ISemanticModelUnitDescription[] { new AttributeDescription(entity, bindingFactory.CreateColumnBinding(columnName)) });

			// The search runs on the entity resolved before generation. If no new attribute
			// appears, the column is reported as not found.
			Attribute attribute = entity.Attributes.FirstOrDefault(x => !existingAttributes.Contains(x));
			if (attribute == null)
			{
				throw new ArgumentException(string.Format("The column '{0}' was not found.", columnName), "columnName");
			}
			attribute.Name = name;
			attribute.Description = description;
			return model;
		}

		/// <summary>
		/// Adds to the entity a new attribute that reads attributeId through the role path in
		/// roleIds. It copies the source attribute's type, format and display settings under the
		/// caller's ID, name and description. When the source is not itself a variation, variations
		/// are regenerated and only those that match one of the source's variations are kept.
		/// </summary>
		public static SemanticModel InsertAttribute(IGeneratorFactory generatorFactory, SemanticModel model, string entityId, IEnumerable<string> roleIds, string attributeId, string name, string description, Guid insertedAttributeId)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			if (string.IsNullOrEmpty(entityId))
			{
				throw new ArgumentException("The entity ID should be specified.", "entityId");
			}
			if (roleIds == null)
			{
				throw new ArgumentNullException("roleIds", "The path is not specified.");
			}
			if (string.IsNullOrEmpty(attributeId))
			{
				throw new ArgumentException("The attribute ID should be specified.", "attributeId");
			}
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The attribute name should be specified.", "name");
			}

			Entity entity = ResolveItem<Entity>(model, entityId);
			Attribute attribute = ResolveItem<Attribute>(model, attributeId);

			// This throws when the path does not end at the entity that holds the attribute or the
			// attribute it varies from.
			Expression expression = CreateAttributeReferenceExpression(entity, attribute, roleIds);

			Attribute insertedAttribute = new Attribute(insertedAttributeId, name);

			insertedAttribute.DataType = attribute.DataType;
			insertedAttribute.LogicalDataType = attribute.LogicalDataType;
			// Nullability can only widen along the path; see IsNullable.
			insertedAttribute.Nullable = IsNullable(attribute.Nullable, expression.Path);
			insertedAttribute.IsAggregate = attribute.IsAggregate;
			insertedAttribute.Alignment = attribute.Alignment;
			insertedAttribute.DataCulture = attribute.DataCulture;
			insertedAttribute.Description = description;
			insertedAttribute.Expression = expression;
			insertedAttribute.Format = attribute.Format;
			insertedAttribute.ValueSelection = attribute.ValueSelection;

			// The attribute is added before GenerateVariations, which limits the generator to
			// attribute.Entity and to this exact attribute.
			entity.Fields.Add(insertedAttribute);

			if (attribute.VariationOf == null)
			{
				model = GenerateVariations(generatorFactory, model, insertedAttribute);

				// The loop works over a copy because non-matching variations are removed from the
				// live collection inside it.
				foreach (Attribute var in insertedAttribute.Variations.ToArray())
				{
					// A kept variation takes the format of its matching source variation, so the
					// reference keeps the source's display formats.
					Attribute original = FindSourceVariation(attribute, var);
					if (original != null)
					{
						var.Format = original.Format;
					}
					else
						insertedAttribute.Variations.Remove(var);
				}
			}

			return model;
		}

		/// <summary>
		/// Builds an expression named after the attribute, with a node that refers to it, and
		/// appends the resolved role path to it. With an empty roleIds the path stays empty and the
		/// target is baseEntity itself, so the attribute must then be on baseEntity.
		/// </summary>
		public static Expression CreateAttributeReferenceExpression(Entity baseEntity, Attribute attribute, IEnumerable<string> roleIds)
		{
			if (baseEntity == null) throw new ArgumentNullException("baseEntity");
			if (attribute == null) throw new ArgumentNullException("attribute");
			if (roleIds == null) throw new ArgumentNullException("roleIds");

			Expression result = new Expression(attribute.Name, new AttributeReferenceNode(attribute));

			Entity targetEntity;
			var path = ResolveRolePath(baseEntity, roleIds, out targetEntity);

			// The attribute may be the target entity's own field, or a variation whose base
			// attribute is on that entity.
			if (!targetEntity.Fields.Contains(attribute)
					&& !targetEntity.Fields.Contains(attribute.VariationOf)
					)
			{
				throw new Exception("The path is incomplete or incorrect.");
			}

			// Really need to concat two paths to get full path from the base entity to the attribute's entity
			result.Path.AddRange(path);

			return result;
		}

		/// <summary>
		/// Walks the role IDs in order, starting at baseEntity. Each ID must parse as a GUID and
		/// name a Role among the current entity's fields with ApproximateToOne or ExactlyOne
		/// cardinality, so to-many roles are refused. The entity reached after the last role is
		/// returned through targetEntity, and that is baseEntity when the list is empty.
		/// </summary>
		public static IEnumerable<RolePathItem> ResolveRolePath(Entity baseEntity, IEnumerable<string> roleIds, out Entity targetEntity)
		{
			if (baseEntity == null) throw new ArgumentNullException("baseEntity");
			if (roleIds == null) throw new ArgumentNullException("roleIds");

			targetEntity = baseEntity;
			Func<Role, bool> allowedCardinalityFilter = role => role.Cardinality == Cardinality.ApproximateToOne || role.Cardinality == Cardinality.ExactlyOne;
			var path = new List<RolePathItem>();
			foreach (string s in roleIds)
			{
				Guid roleId;
				if (!TryParse(s, out roleId))
				{
					throw new Exception("The role path contains incorrect role ID.");
				}

				var role = targetEntity.Fields.Find(roleId) as Role;
				if (role == null || !allowedCardinalityFilter(role))
				{
					throw new Exception("The role path contains incorrect role.");
				}

				path.Add(new RolePathItem(role));
				// Each step continues from the entity the role leads to, so IDs must follow one
				// another along a connected chain.
				targetEntity = role.RelatedEntity;
			}

			return path;
		}

		/// <summary>
		/// A nullable source stays nullable. A non-nullable one becomes nullable when any path role
		/// is ApproximateToOne. For example, a non-nullable attribute reached through one
		/// ExactlyOne role stays false, while adding an ApproximateToOne step makes it true.
		/// </summary>
		private static bool IsNullable(bool nullable, IEnumerable<RolePathItem> path)
		{
			if (path != null && !nullable)
			{
				if (path.Any(pathItem => pathItem.Role.Cardinality == Cardinality.ApproximateToOne))
				{
					return true;
				}
			}

			return nullable;
		}

		/// <summary>
		/// Returns the first of the original's variations whose expression is structurally similar,
		/// or null when none is.
		/// </summary>
		private static Attribute FindSourceVariation(Attribute attribute, Attribute variation)
		{
			return attribute.Variations.FirstOrDefault(x => SimularExpressionComparer.IsEqual(x.Expression, variation.Expression));
		}

		/// <summary>
		/// A variation is only taken out of its base attribute's variation list. A base attribute
		/// is removed from the entity's fields, and its view column may be deleted first.
		/// </summary>
		public static void DeleteAttribute(Entity entity, Attribute attr)
		{
			//--- If attribute is a variation, delete it and that's all.
			if (attr.VariationOf != null)
			{
				DeleteVariation(entity, attr.VariationOf.Id, attr.Id);
			}
			else
			{
				if (IsAttributeShouldBeRemovedFromDsv(entity, attr))
				{
					// delete attribute alone with variation
					ColumnsDataSource.DeleteColumn(entity.SemanticModel, entity.Id, attr.Binding.Name);
				}

				entity.Fields.Remove(attr);
			}
		}

		/// <summary>
		/// The column is kept for aggregates, for unbound attributes or unnamed bindings, and for
		/// entities over stored procedures or functions. Otherwise the column may go only when no
		/// other attribute, in any entity over the same table, binds to the same column name.
		/// </summary>
		private static bool IsAttributeShouldBeRemovedFromDsv(Entity entity, Attribute attribute)
		{
			if ((attribute.IsAggregate || attribute.Binding == null)
					|| string.IsNullOrEmpty(attribute.Binding.Name))
			{
				return false;
			}

			var dsv = (RelationalDataSourceView)entity.SemanticModel.DataSourceView;
			Table t = dsv.Tables.Find(entity.Binding.Name);

			if (t.Type == GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.TableType.StoredProcedure
					|| t.Type == GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.TableType.Function)
			{
				return false;
			}

			var entitiesWithTheSameSource = entity.SemanticModel.Entities.Where(x => x.Binding.Name == entity.Binding.Name);
			return !entitiesWithTheSameSource.Any(x => x.Attributes.Any(y => y != attribute && y.Binding != null && y.Binding.Name == attribute.Binding.Name));
		}

		/// <summary>
		/// Clears the attribute's variations and runs a regenerator with no unit descriptions,
		/// limited to this attribute and its entity, so that only its variations are rebuilt. The
		/// returned model is the one to keep.
		/// </summary>
		public static SemanticModel GenerateVariations(IGeneratorFactory generatorFactory, SemanticModel model, Attribute attribute)
		{
			attribute.Variations.Clear();

			ISemanticModelGenerator generator = generatorFactory.CreateSemanticModelRegenerator(model.DataSourceView);
			generator.RestrictEntities(x => attribute.Entity == x);
			generator.RestrictAttributes(x => attribute == x);

			model = generator.GenerateUnits(model, new ISemanticModelUnitDescription[0]);

			return model;
		}

		/// <summary>
		/// Both items are looked up by ID in the entity's model, and the variation is removed from
		/// the base attribute's list.
		/// </summary>
		public static void DeleteVariation(Entity entity, Guid attributeId, Guid variationId)
		{
			Attribute attribute = entity.SemanticModel.FindItem<Attribute>(attributeId);
			Attribute variant = entity.SemanticModel.FindItem<Attribute>(variationId);
			attribute.Variations.Remove(variant);
		}

		/// <summary>
		/// The table and every relation touching it, at either end, are dropped only when no other
		/// entity binds to the same table. Relations are copied to an array before removal because
		/// the loop changes the collection.
		/// </summary>
		public static void RemoveEntity(Entity entity)
		{
			SemanticModel model = entity.SemanticModel;
			var dsv = (RelationalDataSourceView)model.DataSourceView;

			Table table = dsv.Tables.Find(entity.Binding.Name);
			bool removeTable = !entity.SemanticModel.Entities.Any(x => x != entity && x.Binding.Name == entity.Binding.Name);
			if (removeTable)
			{
				dsv.Relations.Where(x => x.DestinationTable == table || x.SourceTable == table).ToArray().ForEach(r => dsv.Relations.Remove(r));
				dsv.Tables.Remove(table);
			}

			// Partner roles on other entities point back at this entity, so they are removed from
			// their own entities before the entity leaves the model.
			entity.Roles.Select(x => x.RelatedRole).ToList().ForEach(x => x.Entity.Fields.Remove(x));
			model.Entities.Remove(entity);
		}

		/// <summary>
		/// Merges parameters by name across the union of old and new names. A name on both sides
		/// gets its changed properties copied, a new name is added, and a missing name is removed.
		/// Returns whether anything changed. Duplicate names on either side make ToDictionary
		/// throw.
		/// </summary>
		public static bool UpdateEntityParameters(SemanticModel model, Entity entity, IEnumerable<EntityParameter> parameters)
		{
			if (model == null) throw new ArgumentNullException("model");
			if (entity == null) throw new ArgumentNullException("entity");
			if (parameters == null) throw new ArgumentNullException("parameters");

			var existingParameters = entity.Parameters.ToDictionary(x => x.Name);
			var loadedParameters = parameters.ToDictionary(x => x.Name);

			bool changed = false;
			foreach (string name in existingParameters.Select(x => x.Key).Union(loadedParameters.Select(x => x.Key)))
			{
				EntityParameter existingParameter, parameter;
				existingParameters.TryGetValue(name, out existingParameter);
				bool hasParameter = loadedParameters.TryGetValue(name, out parameter);

				if (existingParameter != null && hasParameter)
				{
					// Expressions are equal when they are the same reference, or when neither is
					// null and their Format() text matches. One null side makes them unequal.
					Func<Expression, Expression, bool> expressionComparer = (expr1, expr2) =>
					{
						if (expr1 == expr2) return true;
						if (expr1 == null) return false;
						if (expr2 == null) return false;

						return object.Equals(expr1.Format(), expr2.Format());
					};

					// Runs the setter and marks the merge as changed only when the condition says
					// the values differ.
					Action<Action, bool> action =
						(actn, condition) =>
						{
							if (condition)
							{
								actn();
								changed = true;
							}
						};

					action(() => existingParameter.Value = parameter.Value, !expressionComparer(existingParameter.Value, parameter.Value));
					action(() => existingParameter.DefaultValue = parameter.DefaultValue, !expressionComparer(existingParameter.DefaultValue, parameter.DefaultValue));
					action(() => existingParameter.AllowNull = parameter.AllowNull, existingParameter.AllowNull != parameter.AllowNull);
					action(() => existingParameter.Prompt = parameter.Prompt, existingParameter.Prompt != parameter.Prompt);
					// Valid values are compared by lookup reference or by an ordered list of
					// values, with the same text-based expression comparison.
					action(() => existingParameter.ValidValues = parameter.ValidValues, !new ValidValuesEqualityComparer(expressionComparer).Equals(existingParameter.ValidValues, parameter.ValidValues));
				}
				else if (existingParameter == null && hasParameter)
				{
					entity.Parameters.Add(parameter);
					changed = true;
				}
				else if (existingParameter != null)
				{
					entity.Parameters.Remove(existingParameter);
					changed = true;
				}
			}

			return changed;
		}

		/// <summary>
		/// A non-GUID ID raises ArgumentException, and otherwise the lookup is left to the model's
		/// FindItem.
		/// </summary>
		private static T ResolveItem<T>(SemanticModel model, string fieldId) where T : BindableItem
		{
			Guid guid;
			if (!TryParse(fieldId, out guid))
			{
				throw new ArgumentException("The field ID is not a GUID.", "fieldId");
			}

			return model.FindItem<T>(guid);
		}

		/// <summary>
		/// The Guid constructor throws on null or badly formed text. Any exception is caught, and
		/// then the method returns false with Guid.Empty.
		/// </summary>
		private static bool TryParse(string id, out Guid guid)
		{
			guid = Guid.Empty;
			bool result = false;
			try
			{
				guid = new Guid(id);
				result = true;
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Two items are equal when their IDs match, and two nulls are equal. A null hashes to 0.
		/// </summary>
		private class BindableItemIdEqualityComparer : IEqualityComparer<BindableItem>
		{
			public bool Equals(BindableItem x, BindableItem y)
			{
				if (x == null && y == null) return true;
				if (x == null || y == null) return false;

				return x.Id == y.Id;
			}

			public int GetHashCode(BindableItem obj)
			{
				return obj == null ? 0 : unchecked(obj.Id.GetHashCode());
			}
		}

		/// <summary>
		/// The typed interface methods pass on to the base ID comparison, so attributes compare by
		/// ID.
		/// </summary>
		private sealed class AttributeIdEqualityComparer : BindableItemIdEqualityComparer, IEqualityComparer<Attribute>
		{
			#region Implementation of IEqualityComparer<in Attribute>

			bool IEqualityComparer<Attribute>.Equals(Attribute x, Attribute y)
			{
				return Equals(x, y);
			}

			int IEqualityComparer<Attribute>.GetHashCode(Attribute obj)
			{
				return GetHashCode(obj);
			}

			#endregion

		}

		private sealed class EntityIdEqualityComparer : BindableItemIdEqualityComparer, IEqualityComparer<Entity>
		{
			#region Implementation of IEqualityComparer<in Entity>
			bool IEqualityComparer<Entity>.Equals(Entity x, Entity y)
			{
				return Equals(x, y);
			}

			int IEqualityComparer<Entity>.GetHashCode(Entity obj)
			{
				return GetHashCode(obj);
			}
			#endregion
		}

		private sealed class RoleIdEqualityComparer : BindableItemIdEqualityComparer, IEqualityComparer<Role>
		{
			#region Implementation of IEqualityComparer<in Role>

			bool IEqualityComparer<Role>.Equals(Role x, Role y)
			{
				return Equals(x, y);
			}

			int IEqualityComparer<Role>.GetHashCode(Role obj)
			{
				return GetHashCode(obj);
			}

			#endregion
		}

		/// <summary>
		/// Compares expressions by shape only. Literals must match in data type, array flag and
		/// value. Functions must match in name and argument count, with arguments compared in pairs
		/// recursively. Other node kinds match on runtime type alone, so two attribute references
		/// to different attributes count as similar.
		/// </summary>
		private static class SimularExpressionComparer
		{
			public static bool IsEqual(Expression source, Expression target)
			{
				if (source == target) return true;
				if (source == null || target == null) return false;
				return IsNodeSimular(source.Node, target.Node);
			}

			static bool IsNodeSimular(LiteralNode source, LiteralNode target)
			{
				return source.DataType == target.DataType
						&& source.IsArray == target.IsArray
						&& Compare(source.Value, target.Value);
			}

			/// <summary>
			/// Values arrive as objects, so boxed equal values fail the reference check and are
			/// then decided by Equals.
			/// </summary>
			static bool Compare(object x, object y)
			{
				return x == y || x.Equals(y);
			}

			static bool IsNodeSimular(FunctionNode source, FunctionNode target)
			{
				if (source.FunctionName != target.FunctionName)
					return false;

				if (source.Arguments.Count != target.Arguments.Count)
					return false;

				for (int i = 0; i < source.Arguments.Count; i++)
				{
					Expression sourceArgument = source.Arguments[i];
					Expression targetArgument = target.Arguments[i];

					if (!IsEqual(sourceArgument, targetArgument))
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Literal and function pairs go to their typed overloads, and mixed or other pairs
			/// fall back to comparing runtime types.
			/// </summary>
			static bool IsNodeSimular(ExpressionNode source, ExpressionNode target)
			{
				if (source is LiteralNode && target is LiteralNode)
				{
					return IsNodeSimular(source as LiteralNode, target as LiteralNode);
				}

				if (source is FunctionNode && target is FunctionNode)
				{
					return IsNodeSimular(source as FunctionNode, target as FunctionNode);
				}

				return source.GetType() == target.GetType();
			}
		}

		private sealed class LookupReferenceComparer : IEqualityComparer<LookupReference>
		{
			#region Implementation of IEqualityComparer<in LookupReference>

			/// <summary>
			/// Equal when the base entity IDs match and the attribute references are equal under
			/// AttributeReferenceComparer.
			/// </summary>
			public bool Equals(LookupReference x, LookupReference y)
			{
				if (x == y) return true;
				if (x is null && y != null) return false;
				if (x != null && y is null) return false;

				return x.BaseEntityId == y.BaseEntityId
						&& new AttributeReferenceComparer().Equals(x.Reference, y.Reference)
						;
			}

			public int GetHashCode(LookupReference obj)
			{
				// The hash adds the seed, the base entity ID hash and the reference hash. The
				// unchecked block lets the sum wrap instead of throwing.
				int result = 21311;
				unchecked
				{
					result += obj.BaseEntityId.GetHashCode();

					if (obj.Reference != null)
					{
						result += obj.Reference.GetHashCode();
					}
				}
				return result;
			}

			#endregion
		}

		private sealed class AttributeReferenceComparer : IEqualityComparer<AttributeReference>
		{
			/// <summary>
			/// Equals looks only at the referenced attribute, either the same object or the same
			/// ID. Entity and path are not compared here.
			/// </summary>
			public bool Equals(AttributeReference x, AttributeReference y)
			{
				if (x == y) return true;
				if (x is null && y != null) return false;
				if (x != null && y is null) return false;

				if (x.Attribute == y.Attribute) return true;
				return x.Attribute.Id == y.Attribute.Id;
			}

			public int GetHashCode(AttributeReference obj)
			{
				int result = 25019;
				unchecked
				{
					if (obj.Attribute != null)
					{
						result += obj.Attribute.GetHashCode();
					}

					if (obj.Entity != null)
					{
						result += obj.Entity.GetHashCode();
					}

					if (obj.Path != null)
					{
						result += obj.Path.GetHashCode();
					}
				}
				return result;
			}
		}

		private sealed class ValidValuesEqualityComparer : IEqualityComparer<ValidValues>
		{
			private readonly Func<Expression, Expression, bool> _expressionComparer;

			public ValidValuesEqualityComparer(Func<Expression, Expression, bool> expressionComparer)
			{
				if (expressionComparer == null) throw new ArgumentNullException("expressionComparer");
				_expressionComparer = expressionComparer;
			}

			#region Implementation of IEqualityComparer<in ValidValues>

			/// <summary>
			/// Lookup references decide the result when both sides have one. Otherwise value lists
			/// are compared element by element in order, so [a, b] and [b, a] differ. With neither
			/// lookups nor two value lists, the sides are equal only when both have neither.
			/// </summary>
			public bool Equals(ValidValues x, ValidValues y)
			{
				if (x == y) return true;
				if (x is null && y != null) return false;
				if (x != null && y is null) return false;

				if (x.LookupReference != null && y.LookupReference != null)
					return new LookupReferenceComparer().Equals(x.LookupReference, y.LookupReference);

				if (x.Values != null && y.Values != null)
				{
					if (x.Values.Count != y.Values.Count) return false;

					var valueComparer = new ParameterValueEqualityComparer(_expressionComparer);
					for (int i = 0; i < x.Values.Count; i++)
					{
						ParameterValue xParameter = x.Values[i];
						ParameterValue yParameter = y.Values[i];
						if (!valueComparer.Equals(xParameter, yParameter))
							return false;
					}

					// Matching value lists still count as unequal if only one side carries a
					// lookup reference.
					return x.LookupReference == null && y.LookupReference == null;
				}

				return x.LookupReference == null && y.LookupReference == null
						&& x.Values == null && y.Values == null;
			}

			/// <summary>
			/// The hash depends on the lookup reference when present, otherwise on the value list;
			/// each is added to a fixed seed.
			/// </summary>
			public int GetHashCode(ValidValues obj)
			{
				unchecked
				{
					if (obj.LookupReference != null)
						return 74483 + obj.LookupReference.GetHashCode();

					if (obj.Values != null)
						return 74483 + obj.Values.GetHashCode();
				}

				return 74483;
			}

			#endregion
		}

		private sealed class ParameterValueEqualityComparer : IEqualityComparer<ParameterValue>
		{
			private readonly Func<Expression, Expression, bool> _expressionComparer;

			public ParameterValueEqualityComparer(Func<Expression, Expression, bool> expressionComparer)
			{
				if (expressionComparer == null) throw new ArgumentNullException("expressionComparer");
				_expressionComparer = expressionComparer;
			}

			#region Implementation of IEqualityComparer<in ParameterValue>

			/// <summary>
			/// Equal when both label and value match under the supplied expression comparer, with
			/// the same null rules as the other comparers.
			/// </summary>
			public bool Equals(ParameterValue x, ParameterValue y)
			{
				if (x == y) return true;
				if (x is null && y != null) return false;
				if (x != null && y is null) return false;

				return _expressionComparer(x.Label, y.Label)
						&& _expressionComparer(x.Value, y.Value);
			}

			public int GetHashCode(ParameterValue obj)
			{
				int result = 599107;
				unchecked
				{
					if (obj.Value != null)
					{
						result += obj.Value.GetHashCode();
					}

					if (obj.Label != null)
					{
						result += obj.Label.GetHashCode();
					}
				}
				return result;
			}

			#endregion
		}
	}
}
