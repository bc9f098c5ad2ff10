/*
 * Exposes factory entry points for the fluent manual model builder and the automatic schema-based
 * builder, and holds the nested fluent builders behind them. ModelBuilder only records deferred
 * actions when entities, relations and a data source are configured. Build then creates the model,
 * runs every entity action before any relation action, and validates integrity. The entity,
 * attribute and relation builders each mutate one object created in their constructor. Relation
 * selectors run against the owning model while the relation callback executes, so they see every
 * entity already added during that Build.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.Analysis.Modeling.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using Attribute = GrapeCity.Enterprise.Analysis.Modeling.Internal.Attribute;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder
{
   public static class ModelBuilderFactory
    {
        public static IModelBuilder GetModelBuilder()
        {
            // Each call returns a new builder with empty state.
            return new ModelBuilder();
        }

        public static IAutoModelBuilder GetAutoModelBuilder(IDataSourceSchemaResolver schemaResolver,IDataSourceCharacterResolver characterResolver)
        {
            return new AutoModelBuilder(schemaResolver, characterResolver);
        }

        public static IAutoModelBuilder GetAutoModelBuilder(IDataSourceSchemaResolver schemaResolver, IDataSourceCharacterResolver characterResolver,
            IDataSourceNameMapper nameMapper, IDataSourceParameterMapper parameterMapper)
        {
            return new AutoModelBuilder(schemaResolver, characterResolver, nameMapper, parameterMapper);
        }

        private class AttributeBuilder : IAttributeBuilder
        {
            private readonly Attribute _attribute;
            /// <summary>
            /// Defaults are a binding equal to the name, logical type Unidentified, not nullable,
            /// not unique and visible; the fresh GUID id can be replaced with SetAttributeId.
            /// </summary>
            public AttributeBuilder(string name, Entity owner)
            {
                _attribute = new Attribute()
                {
                    Id = Guid.NewGuid().ToString(),
                    Name = name,
                    Binding = name,
                    BindingType = AttributeBindingType.Native,
                    DataType = AttributeLogicalDataType.Unidentified,
                    OwnerEntity = owner,
                    IsNullable = false,
                    IsUnique = false,
                    IsHidden = false
                };
            }
            public IAttributeBuilder SetBinding(string binding, AttributeBindingType bindingType = AttributeBindingType.Native)
            {
                _attribute.Binding = binding;
                _attribute.BindingType = bindingType;
                return this;
            }

            /// <summary>
            /// Returns the instance the setters mutate, so a setter called after Build still
            /// changes the built attribute.
            /// </summary>
            public Attribute Build()
            {
                return _attribute;
            }

            public IAttributeBuilder SetDataType(AttributeLogicalDataType dataType)
            {
                _attribute.DataType = dataType;
                return this;
            }

            /// <summary>
            /// The filter is added directly to the owning model's SecurityFilters through
            /// OwnerEntity.OwnerModel and references this attribute object. It is added even though
            /// the attribute is not yet in its entity's list, because EntityBuilder adds the
            /// attribute only after the callback returns.
            /// </summary>
            public IAttributeBuilder AddSecurityFilter(SecurityFilterOperator @operator, SecurityFilterContextType contextType, string contextPropertyName)
            {
                _attribute.OwnerEntity.OwnerModel.SecurityFilters.Add(new SecurityFilter
                {
                    Id = Guid.NewGuid().ToString(),
                    Name = CreateDefaultSecurityFilterName(_attribute.Name, @operator, contextType, contextPropertyName),
                    SourceAttribute = _attribute,
                    ContextPropertyName = contextPropertyName,
                    Operator = @operator,
                    ContextType = contextType
                });
                return this;
            }

            /// <summary>
            /// For example, attribute "Region" with Equals, User and property "Region" produces
            /// "Region = UserContext.Region".
            /// </summary>
            private static string CreateDefaultSecurityFilterName(string attributeName,
                SecurityFilterOperator @operator, SecurityFilterContextType contextType, string contextPropertyName)
            {
                return
                    $"{attributeName} {GetLiteralOperator(@operator)} {GetDefaultContextTypeName(contextType)}.{contextPropertyName}";
            }

            /// <summary>
            /// An unlisted context type throws IntegrityValidationException 96032 while the name is
            /// built, so the filter is never added.
            /// </summary>
            private static string GetDefaultContextTypeName(SecurityFilterContextType contextType)
            {
                switch (contextType)
                {
                    case SecurityFilterContextType.User:
                    {
                        return "UserContext";
                    }
                    case SecurityFilterContextType.Organization:
                    {
                        return "OrganizationContext";
                    }
                    default:
                        throw new IntegrityValidationException(96032);
                }
            }

            /// <summary>
            /// An unlisted operator likewise throws 96032 before the filter reaches the model.
            /// </summary>
            private static string GetLiteralOperator(SecurityFilterOperator @operator)
            {
                switch (@operator)
                {
                    case SecurityFilterOperator.Equals:
                    {
                        return "=";
                    }
                    case SecurityFilterOperator.In:
                    {
                        return "IN";
                    }
                    case SecurityFilterOperator.NotEquals:
                    {
                        return "<>";
                    }
                    case SecurityFilterOperator.NotIn:
                    {
                        return "NOT IN";
                    }
                    default:
                        throw new IntegrityValidationException(96032);
                }
            }

            public IAttributeBuilder IsUnique(bool flag)
            {
                _attribute.IsUnique = flag;
                return this;
            }

            public IAttributeBuilder IsNullable(bool flag)
            {
                _attribute.IsNullable = flag;
                return this;
            }


            public IAttributeBuilder Hide()
            {
                _attribute.IsHidden = true;
                return this;
            }

            public IAttributeBuilder SetAttributeId(string id)
            {
                _attribute.Id = id;
                return this;
            }

            public IAttributeBuilder SetCLRDataType(string clrDataTypeName)
            {
                _attribute.CLRDataTypeName = clrDataTypeName;
                return this;
            }

            public IAttributeBuilder SetIsDate(bool isDate)
            {
                _attribute.IsDate = isDate;
                return this;
            }

            public IAttributeBuilder SetDataVizAIHint(DataVizAIHint hint)
            {
                _attribute.DataVizAIHint = hint;
                return this;
            }

            public IAttributeBuilder SetOriginName(string originName)
            {
                _attribute.OriginName = originName;
                return this;
            }

            public IAttributeBuilder IsContainTimeZone(bool? flag)
            {
                _attribute.IsContainTimeZone = flag;
                return this;
            }
        }

        private class EntityBuilder : IEntityBuilder
        {
            private readonly Entity _entity;
            /// <summary>
            /// The binding starts equal to the name, and the entity starts native and visible with
            /// a fresh GUID id.
            /// </summary>
            public EntityBuilder(string name, Model owner)
            {
                _entity = new Entity()
                {
                    Name = name,
                    Id = Guid.NewGuid().ToString(),
                    BindingType = EntityBindingType.Native,
                    Binding=name,
                    OwnerModel = owner,
                    IsHidden=false
                };
            }
            /// <summary>
            /// A null callback yields an attribute with all defaults. The attribute joins the
            /// entity only after the callback has configured it.
            /// </summary>
            public IEntityBuilder AddAttribute(string attributeName, Action<IAttributeBuilder> attributeBuilder)
            {
                var builder = new AttributeBuilder(attributeName, _entity);
                attributeBuilder?.Invoke(builder);
                var attribute = builder.Build();
                _entity.Attributes.Add(attribute);
                return this;
            }

            public IEntityBuilder SetBinding(string binding, EntityBindingType bindingType = EntityBindingType.Native)
            {
                _entity.Binding = binding;
                _entity.BindingType = bindingType;
                return this;
            }

            public Entity Build()
            {
                return _entity;
            }

            public IEntityBuilder Hide()
            {
                _entity.IsHidden = true;
                return this;
            }

            public IEntityBuilder SetEntityId(string id)
            {
                _entity.Id = id;
                return this;
            }

            public IEntityBuilder SetDataSource(DataSourceType dataSourceType)
            {
                return this;
            }

            public IEntityBuilder SetEntityParameterCollection(IEntityParameterCollection entityParameterCollection)
            {
                _entity.EntityParameterCollection = entityParameterCollection;
                return this;
            }
        }

        private class ModelBuilder : IModelBuilder
        {
            /// <summary>
            /// Entity and relation actions are deferred until Build, where each runs against the
            /// new Model it is given.
            /// </summary>
            private readonly List<Action<Model>> _addEntityActions = new  List<Action<Model>>();
            private readonly List<Action<Model>>  _addRelationActions = new List<Action<Model>>();
            /// <summary>
            /// Only the last UseEmbeddedDatasource or UseReferencedDatasource call takes effect,
            /// because each one replaces this action.
            /// </summary>
            private Action<DataAnalysisModel> _setDatasourceAction;
            private readonly List<IIncrementalEntity> _incrementalEntities = new List<IIncrementalEntity>();

            /// <summary>
            /// The ids are only recorded here; they are not checked against the model's entities or
            /// attributes.
            /// </summary>
            public IModelBuilder AddIncrementalEntity(string entityId, string attributeId)
            {
                _incrementalEntities.Add(new IncrementalEntity { EntityId = entityId, AttributeId = attributeId });
                return this;
            }

            /// <summary>
            /// The callback must not be null, because the deferred action invokes it directly when
            /// Build runs.
            /// </summary>
            public IModelBuilder AddEntity(string entityName, Action<IEntityBuilder> entityBuilder)
            {
                _addEntityActions.Add(m =>
                {
                    var entity = new EntityBuilder(entityName, m);
                    entityBuilder(entity);
                    var model = entity.Build();
                    m.Entities.Add(model);
                });
                return this;
            }

            /// <summary>
            /// Like AddEntity, the callback is invoked directly and runs only during Build, after
            /// every entity has been added.
            /// </summary>
            public IModelBuilder AddRelation(string relationName, Action<IRelationBuilder> relationBuilder)
            {
                _addRelationActions.Add(m =>
                {
                    var relation = new RelationBuilder(relationName, m);
                    relationBuilder(relation);
                    var model = relation.Build();
                    m.Relations.Add(model);
                } );
                return this;
            }

            public IModelBuilder UseEmbeddedDatasource(IEmbeddedDataSource datasource)
            {
                _setDatasourceAction = m => m.DataSource = datasource;
                return this;
            }

            public IModelBuilder UseReferencedDatasource(IReferencedDatasource datasource)
            {
                _setDatasourceAction = m => m.DataSource = datasource;
                return this;
            }

            public IDataAnalysisModel Build()
            {
                // The incremental entries are copied, and every Build runs the actions again.
                // Repeated builds therefore produce separate models whose entities get new GUIDs
                // unless ids are set explicitly.
                var analysis = new DataAnalysisModel { IncrementalEntities = _incrementalEntities.ToList() };
                _setDatasourceAction?.Invoke(analysis);

                var model = new Model();
                analysis.Model = model;
                // Every entity is added before any relation action runs, so relation selectors can
                // find entities whatever order AddEntity and AddRelation were called in.
                foreach (var add in _addEntityActions)
                {
                    add(model);
                }

                foreach (var add in _addRelationActions)
                {
                    add(model);
                }

                // Validation failure throws, so no unvalidated model is returned.
                analysis.ValidateIntegrity();

                return analysis;
            }
        }

        private class RelationBuilder : IRelationBuilder
        {
            private readonly Relation _relation;

            /// <summary>
            /// Type, cross-filtering and the inactive flag keep their defaults until the matching
            /// setters are called.
            /// </summary>
            public RelationBuilder(string name, Model owner)
            {
                _relation = new Relation()
                {
                    Name = name,
                    Id = Guid.NewGuid().ToString(),
                    OwnerModel = owner
                };
            }

            public IRelationBuilder SetRelationType(RelationType type)
            {
                _relation.Type = type;
                return this;
            }

            /// <summary>
            /// The selectors run immediately against the owning model, and ToList forces every
            /// attribute selector to run now. A second call replaces the earlier sources, and
            /// passing no attribute selectors leaves an empty list.
            /// </summary>
            public IRelationBuilder SetSource(Func<IModel, IEntity> entitySelector, params Func<IEntity, IAttribute>[] attributeSelectors)
            {
                var entity = entitySelector(_relation.OwnerModel);
                var attributes = attributeSelectors.Select(s => s(entity));
                _relation.Sources = attributes.ToList();
                return this;
            }

            /// <summary>
            /// The selectors work as in SetSource but fill Targets, replacing any earlier targets.
            /// </summary>
            public IRelationBuilder SetTarget(Func<IModel, IEntity> entitySelector, params Func<IEntity, IAttribute>[] attributeSelectors)
            {
                var entity = entitySelector(_relation.OwnerModel);
                var attributes = attributeSelectors.Select(s => s(entity));
                _relation.Targets = attributes.ToList();
                return this;
            }

            public Relation Build()
            {
                return _relation;
            }

            public IRelationBuilder EnableBiDirectionCrossFiltering()
            {
                _relation.BidirectionCrossFiltering = true;
                return this;
            }

            public IRelationBuilder Deactive()
            {
                _relation.IsInactive = true;
                return this;
            }
        }
    }
}
