/*
 * Builds an analysis model from a data source's resolved schema: tables become entities, columns
 * become attributes, and foreign keys become relations. The schema resolver supplies the tables
 * and foreign keys. The character resolver supplies qualified bindings and logical data types. The
 * optional name and parameter mappers supply display names and entity parameters. Every entity and
 * attribute is created and integrity-checked before any relation is added, because relations find
 * their endpoints by matching bindings among the built entities; a relation that fails the
 * integrity check is kept but marked inactive.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using Attribute = GrapeCity.Enterprise.Analysis.Modeling.Internal.Attribute;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    internal class AutoModelBuilder : IAutoModelBuilder
    {
        private readonly IDataSourceSchemaResolver _schemaResolver;
        private readonly IDataSourceCharacterResolver _characterResolver;
        private readonly IDataSourceNameMapper _nameMapper;
        private readonly IDataSourceParameterMapper _parameterMapper;

        public AutoModelBuilder(IDataSourceSchemaResolver schemaResolver,
                                IDataSourceCharacterResolver characterResolver)
        {
            // Both resolvers are required, and a null one fails construction with its own error
            // code instead of failing later during mapping.
            _schemaResolver = schemaResolver ?? throw new AutoModelBuilderException(96201);
            _characterResolver = characterResolver ?? throw new AutoModelBuilderException(96202);
        }

        /// <summary>
        /// The name mapper gives entities and attributes their display names; the parameter mapper
        /// the parameters each entity (by table name) uses. Either may be null.
        /// </summary>
        public AutoModelBuilder(IDataSourceSchemaResolver schemaResolver,
                                IDataSourceCharacterResolver characterResolver,
                                IDataSourceNameMapper nameMapper,
                                IDataSourceParameterMapper parameterMapper) : this(schemaResolver, characterResolver)
        {
            // Both stay null with the two-argument constructor, in which case mapping uses the raw
            // table and column names and attaches no entity parameters.
            _nameMapper = nameMapper;
            _parameterMapper = parameterMapper;
        }

        public IDataAnalysisModel MapToModel(IDataSource datasource)
        {
            // This public overload keeps unsupported columns and always produces a Live model.
            return MapToModel(datasource, true, ModelType.Live);
        }

        /// <summary>
        /// Columns whose type cannot be queried in direct mode are left out unless
        /// notFilterUnsupported is true; kept ones are flagged IsUnsupported.
        /// </summary>
        public IDataAnalysisModel MapToModel(string dataSourceId, IEmbeddedDataSource datasource, bool notFilterUnsupported, ModelType modelType)
        {
            if (datasource == null)
            {
                throw new AutoModelBuilderException(96203);
            }
            // Wraps the embedded source in a DataSource of type Embedded with the caller's id, so
            // both public overloads share one mapping path.
            return MapToModel(new DataSource { Id = dataSourceId, Type = DataSourceType.Embedded, UnderlyingDataSource = datasource }, notFilterUnsupported, modelType);
        }

        private IDataAnalysisModel MapToModel(IDataSource datasource, bool notFilterUnsupported, ModelType modelType)
        {
            if (datasource == null)
            {
                throw new AutoModelBuilderException(96203);
            }
            // Schema is resolved before the character; a failure in either is rethrown as
            // AutoModelBuilderException with the original exception inside.
            var schema = ResolveSchema(datasource);
            var character = ResolveCharacter(datasource);
            var model = new Model();
            var analysisModel = new DataAnalysisModel()
            {
                DataSources = new List<IDataSource> { datasource },
                Model = model,
                Type = modelType
            };

            #region Entities and attributes
            // Entity and relation names must be unique across the model, while attribute names
            // only need to be unique within one entity, which is why the attribute resolver is
            // cleared per table.
            var entityNameResolver = new ModelNameResolver();
            var attributeNameResolver = new ModelNameResolver();
            var relationNameResolver = new ModelNameResolver();
            foreach (var table in schema.Tables)
            {
                ValidateTable(table);
                // A table with no columns still becomes an entity, but a hidden one. Binding is
                // the qualified schema and table name, which ValidateForeignKey recomputes to
                // locate relation endpoints.
                var entity = new Entity()
                {
                    Id = Guid.NewGuid().ToString(),
                    Name = entityNameResolver.Resolve(_nameMapper?.MapTableName(table.Schema, table.Name) ?? table.Name),
                    BindingType = EntityBindingType.Native,
                    OwnerModel = model,
                    Binding = character.GetFullyQualifiedSchemaAndTableName(table.Schema, table.Name),
                    IsHidden = !table.Columns.Any()
                };
                // Parameters are looked up by the bare table name, without its schema; a null
                // result leaves the entity without a parameter collection.
                var parameters = _parameterMapper?.MapUsedParameter(table.Name);
                if (parameters != null)
                {
                    entity.EntityParameterCollection = new EntityParameterCollection { EntityParameters = parameters };
                }
                model.Entities.Add(entity);
                attributeNameResolver.Clear();
                foreach (var column in table.Columns)
                {
                    // IsUnsupported is a nullable flag, so only an explicit true is skipped, and
                    // only when notFilterUnsupported is false.
                    if (column.IsUnsupported == true && !notFilterUnsupported)
                    {
                        continue;
                    }
                    // Validation and type inference run after the filter, so skipped unsupported
                    // columns are never validated and cannot fail the build.
                    var logicalDataType = ValidateColumn(character, table, column);
                    // OriginName keeps the source column name only when the mapper changed it. If
                    // two columns both map to "Price", the second gets Name "Price_1" while its
                    // OriginName stays null.
                    var name = _nameMapper?.MapColumnName(table.Schema, table.Name, column.Name) ?? column.Name;
                    var att = new Attribute()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Name = attributeNameResolver.Resolve(name),
                        OriginName = name != column.Name ? column.Name : null,
                        IsContainTimeZone = column.IsContainTimeZone,
                        IsUnsupported = column.IsUnsupported,
                        BindingType = AttributeBindingType.Native,
                        Binding = character.GetFullyQualifiedName(column.Name),
                        OwnerEntity = entity,
                        DataType = logicalDataType,
                        IsNullable = column.IsNullable,
                        IsUnique = column.IsUnique,
                        CLRDataTypeName = column.DbDataType.FullName,
                        IsHidden = false
                    };
                    entity.Attributes.Add(att);
                }
            }
            // resolve entity name conflicts
            foreach (var entities in model.Entities.GroupBy(e => e.Name).Where(g => g.Count() > 1).Select(g => g.ToList()).ToList())
            {
                for (var i = 0; i < entities.Count; ++i)
                {
                    ((Entity)entities[i]).Name += string.Format("_{0}", i + 1);
                }
            }
            // validate
            analysisModel.ValidateIntegrity();
            #endregion

            #region Relations
            foreach (var fk in schema.ForeignKeys.SafeEnumerate())
            {
                // A foreign key whose table or column has no matching attribute, including a
                // column filtered out as unsupported, throws and aborts the whole build.
                var (source, target) = ValidateForeignKey(model, fk, character);
                // The relation type comes from the key's cardinality together with the nullability
                // of the matched endpoint attributes.
                var relation = new Relation()
                {
                    Id = Guid.NewGuid().ToString(),
                    Name = relationNameResolver.Resolve(fk.Name),
                    BidirectionCrossFiltering = false,
                    OwnerModel = model,
                    Type = ResolveRelationType(fk.Cardinality, source, target),
                    IsInactive=false
                };
                relation.Sources.Add(source);
                relation.Targets.Add(target);

                model.Relations.Add(relation);
                // Validating after each addition pins a failure on the newest relation. That
                // relation stays in the model as inactive, and later relations are validated with
                // it present.
                try
                {
                    analysisModel.ValidateIntegrity();
                }
                catch (IntegrityValidationException)
                {
                    relation.IsInactive = true;
                }
            }
            // validate
            analysisModel.ValidateIntegrity();
            #endregion

            return analysisModel;
        }

        private IDataSourceCharacter ResolveCharacter(IDataSource datasource)
        {
            try
            {
                return _characterResolver.Resolve(datasource);
            }
            catch (Exception ex)
            {
                throw new AutoModelBuilderException(96212, ex);
            }
        }

        private IDatasourceSchema ResolveSchema(IDataSource datasource)
        {
            try
            {
                return _schemaResolver.Resolve(datasource);
            }
            catch (Exception ex)
            {
                throw new AutoModelBuilderException(96207, ex);
            }
        }

        private static void ValidateTable(ITableSchema table)
        {
            if (string.IsNullOrEmpty(table.Name))
            {
                throw new AutoModelBuilderException(96204);
            }
        }

        private static AttributeLogicalDataType ValidateColumn(IDataSourceCharacter character, ITableSchema table, IColumnSchema column)
        {
            if (string.IsNullOrEmpty(column.Name))
            {
                throw new AutoModelBuilderException(96205, "table", table.Name);
            }
            if (column.DbDataType == null)
            {
                throw new AutoModelBuilderException(96206, "table", table.Name, "column", column.Name);
            }
            try
            {
                return character.InferLogicalDataType(column.DbDataType, column.TypeSupplement);
            }
            catch (Exception ex)
            {
                throw new AutoModelBuilderException(96208, ex, "dbdatatype", column.DbDataType.Name);
            }
        }

        /// <summary>
        /// Endpoints are found by recomputing bindings with the same character methods used when
        /// the entities and attributes were created. The first entity whose binding equals the
        /// qualified schema and table name is searched for the qualified column name.
        /// </summary>
        private static (IAttribute, IAttribute) ValidateForeignKey(Model model, IForeignKey fk, IDataSourceCharacter character)
        {
            if (string.IsNullOrEmpty(fk.Name))
            {
                throw new AutoModelBuilderException(96209);
            }
            IAttribute FindAttribute(string schema, string table, string column)
            {
                var entity = model.Entities.SafeEnumerate().FirstOrDefault(e => e.Binding == character.GetFullyQualifiedSchemaAndTableName(schema, table));
                return entity?.FindAttributeByBinding(character.GetFullyQualifiedName(column));
            }
            var source = FindAttribute(fk.Schema, fk.ReferencingTable, fk.ReferencingColumn);
            if (source == null)
            {
                throw new AutoModelBuilderException(96210, "relation", fk.Name);
            }
            var target = FindAttribute(fk.ReferencedSchema, fk.ReferencedTable, fk.ReferencedColumn);
            if (target == null)
            {
                throw new AutoModelBuilderException(96211, "relation", fk.Name);
            }
            return (source, target);
        }

        /// <summary>
        /// OneToMany gives OneToOneOrMany when the target is nullable, else OnlyOneToMany.
        /// ManyToOne gives ZeroOrOneToMany when the source is nullable, else MultiToOne. Any other
        /// cardinality throws.
        /// </summary>
        private static RelationType ResolveRelationType(Cardinality cardinality, IAttribute sourceAttribute, IAttribute targetAttribute)
        {
            switch (cardinality)
            {
                case Cardinality.OneToMany:
                    {
                        return targetAttribute.IsNullable ? RelationType.OneToOneOrMany : RelationType.OnlyOneToMany;
                    }
                case Cardinality.ManyToOne:
                    {
                        return sourceAttribute.IsNullable ? RelationType.ZeroOrOneToMany : RelationType.MultiToOne;
                    }
            }
            throw new InvalidOperationException("Internal error: Unsupported Cardinality enumeration value.");
        }

        #region  ModelNameResolver
        /// <summary>
        /// Hands out names that are unique within its set, compared case-insensitively. A taken
        /// name gets the first free numeric suffix, so resolving "Order", "order" and "Order"
        /// yields "Order", "order_1" and "Order_2", because "Order_1" collides with "order_1".
        /// </summary>
        private class ModelNameResolver
        {
            public ModelNameResolver()
            {
                _map = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            public string Resolve(string name)
            {
                if (_map.Add(name))
                {
                    return name;
                }
                else
                {
                    // Suffixed names are registered too, so a later literal "Order_1" is itself
                    // renamed to "Order_1_1".
                    var i = 1;
                    var newName = string.Format("{0}_{1}", name, i);
                    while (!_map.Add(newName))
                    {
                        newName = string.Format("{0}_{1}", name, ++i);
                    }
                    return newName;
                }
            }

            public void Clear()
            {
                _map.Clear();
            }
            private HashSet<string> _map;
        }
        #endregion
    }
}
