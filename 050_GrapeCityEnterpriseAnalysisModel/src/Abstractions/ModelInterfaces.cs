using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// A data analysis model: the entity model and where its data comes from.
    /// </summary>
    public interface IDataAnalysisModel
    {
        IModel Model { get; }

        /// <summary>
        /// The data source of a model with one source.
        /// </summary>
        ITypedDataSource DataSource => DataSources?.FirstOrDefault()?.UnderlyingDataSource;

        /// <summary>
        /// All data sources of the model; a model with one DataSource lists it here.
        /// </summary>
        IReadOnlyList<IDataSource> DataSources => DataSource == null
            ? new List<IDataSource>()
            : new List<IDataSource> { new Internal.DataSource { UnderlyingDataSource = DataSource, Type = DataSource is IReferencedDatasource ? DataSourceType.Referenced : DataSourceType.Embedded } };

        ModelType Type => ModelType.Live;

        IReadOnlyList<IDataPacket> DataPackets => new List<IDataPacket>();

        IReadOnlyList<IIncrementalEntity> IncrementalEntities => null;

        IReadOnlyList<ICalculatedExpression> CalculatedExpressions => null;
    }

    public interface IModel
    {
        IReadOnlyList<IEntity> Entities { get; }

        IReadOnlyList<IRelation> Relations { get; }

        IReadOnlyList<ISecurityFilter> SecurityFilters { get; }

        IEntity FindEntityById(string id) => Entities?.FirstOrDefault(e => e.Id == id);
    }

    /// <summary>
    /// An item of the model with an id unique in the model and a name.
    /// </summary>
    public interface IModelItem
    {
        string Id { get; }

        string Name { get; }
    }

    public interface IEntity : IModelItem
    {
        bool IsHidden { get; }

        string Binding { get; }

        EntityBindingType BindingType { get; }

        IReadOnlyList<IAttribute> Attributes { get; }

        IModel OwnerModel { get; }

        IDataSource OwnerDataSource { get; }

        IEntityParameterCollection EntityParameterCollection => null;

        /// <summary>
        /// The name the entity is stored under in a cache database, when it has one.
        /// </summary>
        string GeneratedName => null;

        IAttribute FindAttributeByName(string name) => Attributes?.FirstOrDefault(a => a.Name == name);

        IAttribute FindAttributeById(string id) => Attributes?.FirstOrDefault(a => a.Id == id);
    }

    public interface IAttribute : IModelItem
    {
        string Binding { get; }

        AttributeBindingType BindingType { get; }

        AttributeLogicalDataType DataType { get; }

        IEntity OwnerEntity { get; }

        bool IsNullable { get; }

        bool IsUnique { get; }

        string CLRDataTypeName { get; }

        bool IsHidden { get; }

        bool IsDate { get; }

        DataVizAIHint DataVizAIHint { get; }

        /// <summary>
        /// The name the attribute is stored under in a cache database, when it has one.
        /// </summary>
        string GeneratedName => null;

        /// <summary>
        /// The column name in the data source, when the attribute was renamed.
        /// </summary>
        string OriginName => null;

        bool? IsContainTimeZone => null;

        /// <summary>
        /// True when the data source's column type cannot be queried in direct mode.
        /// </summary>
        bool? IsUnsupported => null;
    }

    /// <summary>
    /// A join from the Sources attributes (of one entity) to the Targets attributes (of another).
    /// </summary>
    public interface IRelation : IModelItem
    {
        IReadOnlyList<IAttribute> Sources { get; }

        IReadOnlyList<IAttribute> Targets { get; }

        IModel OwnerModel { get; }

        bool BidirectionCrossFiltering { get; }

        RelationType Type { get; }

        bool IsInactive { get; }
    }

    /// <summary>
    /// A row filter: SourceAttribute Operator the value of ContextPropertyName in the user's or
    /// organization's context.
    /// </summary>
    public interface ISecurityFilter : IModelItem
    {
        IAttribute SourceAttribute { get; }

        SecurityFilterOperator Operator { get; }

        string ContextPropertyName { get; }

        SecurityFilterContextType ContextType { get; }
    }

    /// <summary>
    /// A data source of the model; Read gives the underlying source as the requested kind.
    /// </summary>
    public interface IDataSource
    {
        string Id { get; }

        DataSourceType Type { get; }

        ITypedDataSource UnderlyingDataSource { get; }

        T Read<T>() where T : class, ITypedDataSource;
    }

    public interface ITypedDataSource
    {
    }

    /// <summary>
    /// A database given in the model itself.
    /// </summary>
    public interface IEmbeddedDataSource : ITypedDataSource
    {
        string Provider { get; }

        string DatabaseVersion { get; }

        string ConnectionString { get; }
    }

    /// <summary>
    /// A data-source document the model refers to.
    /// </summary>
    public interface IReferencedDatasource : ITypedDataSource
    {
        string DocumentId { get; }

        int? DocumentVersion { get; }
    }

    /// <summary>
    /// The rows of a local (uploaded) entity.
    /// </summary>
    public interface IDataPacket
    {
        string Id { get; }

        string EntityId { get; }

        string Data { get; }

        bool IsZipCompressed { get; }
    }

    public interface IIncrementalEntity
    {
        string EntityId { get; }

        string AttributeId { get; }
    }

    public interface ICalculatedExpression
    {
        string EntityId { get; }

        string Name { get; }

        AttributeLogicalDataType DataType { get; }

        string Expression { get; }

        CalculatedExpressionType Type { get; }

        bool IsHidden { get; }

        bool IsError { get; }
    }

    public interface IEntityParameter
    {
        string ParameterName { get; }

        string LiteralValue { get; }

        AttributeLogicalDataType ValueType { get; }

        bool IsMultivalued { get; }
    }

    public interface IEntityParameterCollection
    {
        List<IEntityParameter> EntityParameters { get; }
    }

    public interface IAnalyticModelService
    {
        IAnalyticModelIntegrityValidator GetIntegrityValidator();

        IAnalyticModelSerializer GetSerializer();
    }

    public interface IAnalyticModelIntegrityValidator
    {
        void ValidateIntegrity(IDataAnalysisModel dataAnalysisModel);
    }

    public interface IAnalyticModelSerializer
    {
        IDataAnalysisModel Deserialize(string jsonText);

        IDataAnalysisModel DeserializeFromJObject(object jsonObject);

        string Serialize(IDataAnalysisModel dataAnalysisModel);

        object SerializeToJObject(IDataAnalysisModel dataAnalysisModel);
    }
}
