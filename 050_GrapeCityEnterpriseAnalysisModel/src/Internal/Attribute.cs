/*
 * Holds the in-memory graph of an analysis model. A DataAnalysisModel owns one Model and a list of
 * data sources. The Model owns entities, relations and security filters, and each entity owns its
 * attributes. Children keep back-pointers to their owners (attribute to entity, entity and
 * relation to model, model to DataAnalysisModel), so code can walk upward, for example from an
 * entity to the first data source of its model. Relations and security filters point at the same
 * attribute objects that the entities hold, not at copies. Concrete-typed public members are
 * exposed to interface callers through explicit read-only views.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Internal
{
    using System;
    using System.Collections.Generic;
    using Abstractions;

    /// <summary>
    /// OwnerEntity is not set by this class. When reading JSON, the deserializer sets it to the
    /// entity whose Attributes list receives the attribute.
    /// </summary>
    internal sealed class Attribute : IAttribute
    {
        public string Binding { get; set; }

        public AttributeBindingType BindingType { get; set; }

        public AttributeLogicalDataType DataType { get; set; }

        IEntity IAttribute.OwnerEntity => OwnerEntity;
        public Entity OwnerEntity { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Defaults to true, so an attribute built without setting it counts as nullable. The
        /// serializer's own Attribute uses the same default, so a JSON record lacking the key also
        /// reads back as nullable.
        /// </summary>
        public bool IsNullable { get; set; } = true;

        public bool IsUnique { get; set; } = false;

        public string CLRDataTypeName { get; set; }

        public bool IsHidden { get; set; }

        public bool IsDate { get; set; }

        public DataVizAIHint DataVizAIHint { get; set; }

        public string GeneratedName { get; set; }

        public string OriginName { get; set; }

        /// <summary>
        /// These flags are nullable, so null (unset) stays distinct from false and is carried
        /// through serialization unchanged.
        /// </summary>
        public bool? IsContainTimeZone { get; set; }

        public bool? IsUnsupported { get; set; }
    }

    internal sealed class DataAnalysisModel : IDataAnalysisModel
    {
        private Model _model;

        /// <summary>
        /// Setting a non-null Model also points that model's Owner back at this object.
        /// Entity.OwnerDataSource relies on that link to reach DataSources. A null value only
        /// clears the field.
        /// </summary>
        public Model Model
        {
            get => _model;
            set
            {
                _model = value;
                if (value != null)
                {
                    value.Owner = this;
                }
            }
        }

        IModel IDataAnalysisModel.Model => Model;
   
        /// <summary>
        /// The model's data sources, each with its id; each holds either a ReferencedDataSource or
        /// an EmbeddedDataSource after loading.
        /// </summary>
        public IReadOnlyList<IDataSource> DataSources { get; set; } = new List<IDataSource>();

        /// <summary>
        /// The first data source's own source; set, it becomes the model's one data source, under
        /// the first one's id.
        /// </summary>
        public ITypedDataSource DataSource
        {
            // Returns null when DataSources is empty, or when the first entry has no underlying
            // source.
            get => DataSources.FirstOrDefault()?.UnderlyingDataSource;
            // Replaces the whole list with a single new entry and drops any others. Example: with
            // sources [A (Id "a"), B], setting S gives [entry with Id "a" wrapping S]; with an
            // empty list the new Id is null. Type is Referenced when S implements
            // IReferencedDatasource, otherwise Embedded, which includes a null S.
            set => DataSources = new List<IDataSource> { new DataSource { Id = DataSources.FirstOrDefault()?.Id, Type = value is IReferencedDatasource ? DataSourceType.Referenced : DataSourceType.Embedded, UnderlyingDataSource = value } };
        }

        public ModelType Type { get; set; }

        public IReadOnlyList<IDataPacket> DataPackets { get; set; } = new List<IDataPacket>();

        /// <summary>
        /// These have no initializer, so they stay null until set; the serializer's Copy passes a
        /// null list through as null.
        /// </summary>
        public IReadOnlyList<IIncrementalEntity> IncrementalEntities { get; set; }

        public IReadOnlyList<ICalculatedExpression> CalculatedExpressions { get; set; }
    }

    /// <summary>
    /// The presence of the ConnectionString key is what marks a stored source as embedded when the
    /// JSON object carries no DocumentId.
    /// </summary>
    internal sealed class EmbeddedDataSource : IEmbeddedDataSource
    {
        public string Provider { get; set; }

        public string DatabaseVersion { get; set; }

        public string ConnectionString { get; set; }
    }

    /// <summary>
    /// Attributes and EntityParameterCollection start non-null. The deserializer replaces the
    /// collection only when the JSON carries a parameter list.
    /// </summary>
    internal sealed class Entity : IEntity
    {
        IReadOnlyList<IAttribute> IEntity.Attributes => Attributes;
        public List<IAttribute> Attributes { get; set; } = new List<IAttribute>();

        IModel IEntity.OwnerModel => OwnerModel;
        public Model OwnerModel { get; set; }

        /// <summary>
        /// The data source of the model that holds this entity.
        /// </summary>
        public IDataSource OwnerDataSource => ((IDataAnalysisModel)OwnerModel?.Owner)?.DataSources.FirstOrDefault();

        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsHidden { get; set; }

        public string Binding { get; set; }

        public EntityBindingType BindingType { get; set; }

        public IEntityParameterCollection EntityParameterCollection { get; set; } = new EntityParameterCollection();

        public string GeneratedName { get; set; }
    }

    /// <summary>
    /// Owner is the back-pointer written by the DataAnalysisModel.Model setter. Assigning Owner
    /// directly does not make that owner hold this model.
    /// </summary>
    internal sealed class Model : IModel
    {
        public DataAnalysisModel Owner { get; set; }

        IReadOnlyList<IEntity> IModel.Entities => Entities;
        public List<IEntity> Entities { get; set; } = new List<IEntity>();

        IReadOnlyList<IRelation> IModel.Relations => Relations;
        public List<IRelation> Relations { get; set; } = new List<IRelation>();

        IReadOnlyList<ISecurityFilter> IModel.SecurityFilters => SecurityFilters;
        public List<ISecurityFilter> SecurityFilters { get; set; } = new List<ISecurityFilter>();
    }

    /// <summary>
    /// SourceAttribute is written to JSON as its Id only and is resolved back to an attribute
    /// object when reading.
    /// </summary>
    internal sealed class SecurityFilter : ISecurityFilter
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IAttribute SourceAttribute { get; set; }
        public SecurityFilterOperator Operator { get; set; }
        public string ContextPropertyName { get; set; }
        public SecurityFilterContextType ContextType { get; set; }
    }

    /// <summary>
    /// The property names DocumentId and DocumentVersion become the JSON keys the serializer checks
    /// to tell a referenced source from an embedded one.
    /// </summary>
    internal sealed class ReferencedDataSource : IReferencedDatasource
    {
        public string DocumentId { get; set; }

        public int? DocumentVersion { get; set; }
    }

    /// <summary>
    /// Sources and Targets hold attribute objects, not ids. The serializer writes them as attribute
    /// ids and resolves each id back when reading, so a relation reads back only if every attribute
    /// it names belongs to an entity of the same model.
    /// </summary>
    internal sealed class Relation : IRelation
    {
        IReadOnlyList<IAttribute> IRelation.Sources => Sources;
        public List<IAttribute> Sources { get; set; } = new List<IAttribute>();

        IReadOnlyList<IAttribute> IRelation.Targets => Targets;
        public List<IAttribute> Targets { get; set; } = new List<IAttribute>();

        IModel IRelation.OwnerModel => OwnerModel;
        public Model OwnerModel { get; set; }

        public bool BidirectionCrossFiltering { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }


        public RelationType Type { get; set; }

        public bool IsInactive { get; set; }
    }
}
