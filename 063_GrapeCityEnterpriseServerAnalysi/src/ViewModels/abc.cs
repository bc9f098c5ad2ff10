/*
 * Defines the data shapes that the analysis model server exchanges with its callers when building,
 * validating, saving and reloading models. Four of the classes turn modeling-layer objects into
 * view models through static From* factories: EntityViewModel, EntityParameterViewModel,
 * AttributeViewModel and SecurityFilterViewModel. These factories copy fields across, convert the
 * enums with ToViewModel, and replace null collections with empty lists.
 * EntityViewModel.FromEntity calls AttributeViewModel.FromAttribute and
 * EntityParameterViewModel.FromEntityParameter for each child item. A custom SQL binding is
 * unprotected before it is exposed. The remaining request classes have no behaviour and only carry
 * data source info, models, document ids and lock numbers into server operations.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// View of one entity in a model, holding its binding, its attributes and its parameters;
    /// FromEntity builds it from an IEntity.
    /// </summary>
    public class EntityViewModel
    {
        public string? Id { get; set; }

        public string? Name { get; set; }

        public string? Binding { get; set; }

        public ViewModelEntityBindingType BindingType { get; set; }

        public bool IsHidden { get; set; } = false;

        public List<AttributeViewModel>? Attributes { get; set; }

        public EntityParameterCollectionViewModel? EntityParameterCollection { get; set; }

        /// <summary>
        /// Filled from the owning data source's Id, and null when the entity has no owner data
        /// source.
        /// </summary>
        public string? DataSourceId { get; set; }
        public string? GeneratedName { get; set; }
        /// <summary>
        /// FromEntity never sets this flag, so an instance built there always carries false.
        /// </summary>
        public bool IsSupportIncrementalUpdate { get; set; }

        /// <summary>
        /// Builds the view in a single object initializer and does not keep a reference to the
        /// source entity. A null attribute list becomes an empty list, so callers can enumerate
        /// Attributes without a null check. The same is done for a null parameter list inside a
        /// freshly created EntityParameterCollectionViewModel.
        /// </summary>
        public static EntityViewModel FromEntity(IEntity entity)
        {
            // The binding type is converted first because its converted value decides whether the
            // binding text is passed through SQLDecryption.
            var bindingType = entity.BindingType.ToViewModel();
            // Only a CustomSQLTable binding is run through SQLDecryption; every other binding type
            // is copied verbatim.
            return new EntityViewModel
            {
                Id = entity.Id,
                Name = entity.Name,
                Binding = (bindingType == ViewModelEntityBindingType.CustomSQLTable) ? SQLDecryption(entity.Binding) : entity.Binding,
                BindingType = bindingType,
                IsHidden = entity.IsHidden,
                Attributes = entity.Attributes
                   ?.Select(a => AttributeViewModel.FromAttribute(a))
                   .ToList() ?? new List<AttributeViewModel>(),
                EntityParameterCollection = new EntityParameterCollectionViewModel()
                {
                    EntityParameters = entity.EntityParameterCollection.EntityParameters?.Select(p => EntityParameterViewModel.FromEntityParameter(p)).ToList() ?? new List<EntityParameterViewModel>()
                },
                DataSourceId = entity.OwnerDataSource?.Id,
                GeneratedName = entity.GeneratedName,
            };
        }

        /// <summary>
        /// Returns the text unchanged unless it begins with "DP", and in that case returns the
        /// result of DataProtector.Unprotect on the whole string, prefix included.
        /// </summary>
        private static string SQLDecryption(string encryptedSql)
        {
            // The check is case-sensitive, so text that starts with "dp" or has leading whitespace
            // is returned as is.
            if (!encryptedSql.StartsWith("DP"))
            {
                return encryptedSql;
            }
            return Grapecity.Enterprise.Server.Utils.DataProtector.Unprotect(encryptedSql);
        }
    }

    /// <summary>
    /// Wraps the parameter list in its own object, so the list appears as a nested property rather
    /// than directly on the entity.
    /// </summary>
    public class EntityParameterCollectionViewModel
    {
        public List<EntityParameterViewModel> EntityParameters { get; set; }
    }

    public class EntityParameterViewModel
    {
        public string ParameterName { get; set; }

        public string LiteralValue { get; set; }

        public AttributeLogicalDataType ValueType { get; set; }

        public bool IsMultivalued { get; set; }

        /// <summary>
        /// Copies the name, value type, literal value and multivalued flag one to one, with no enum
        /// conversion, because ValueType already uses the modeling-layer type.
        /// </summary>
        public static EntityParameterViewModel FromEntityParameter(IEntityParameter entityParameter)
        {
            return new EntityParameterViewModel
            {
                ParameterName = entityParameter.ParameterName,
                ValueType = entityParameter.ValueType,
                LiteralValue = entityParameter.LiteralValue,
                IsMultivalued = entityParameter.IsMultivalued
            };
        }
    }

    /// <summary>
    /// View of one attribute, or column, of an entity; FromAttribute fills it from an IAttribute.
    /// </summary>
    public class AttributeViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Binding { get; set; }

        /// <summary>
        /// FromAttribute always overwrites these initializer defaults, so they only take effect
        /// when an instance is built some other way.
        /// </summary>
        public bool IsNullable { get; set; } = true;

        public bool IsUnique { get; set; } = false;

        public ViewModelAttributeBindingType BindingType { get; set; }

        public ViewModelAttributeLogicalDataType DataType { get; set; }

        public bool IsHidden { get; set; } = false;

        public bool IsDate { get; set; } = false;

        /// <summary>
        /// Holds the modeling-layer DataVizAIHint type directly rather than a view model enum.
        /// </summary>
        public DataVizAIHint DataVizAIHint { get; set; }

        public string CLRDataTypeName { get; set; }
        public string GeneratedName { get; set; }

        /// <summary>
        /// Nullable, so a value that was never set stays distinct from false.
        /// </summary>
        public bool? IsContainTimeZone { get; set; }

        public string OriginName { get; set; }

        public bool? IsUnsupported { get; set; }

        /// <summary>
        /// Converts BindingType and DataType with ToViewModel and copies every other field as is,
        /// including the nullable flags IsContainTimeZone and IsUnsupported.
        /// </summary>
        public static AttributeViewModel FromAttribute(IAttribute attribute)
        {
            return new AttributeViewModel
            {
                Id = attribute.Id,
                Name = attribute.Name,
                Binding = attribute.Binding,
                IsNullable = attribute.IsNullable,
                IsUnique = attribute.IsUnique,
                BindingType = attribute.BindingType.ToViewModel(),
                DataType = attribute.DataType.ToViewModel(),
                DataVizAIHint = attribute.DataVizAIHint,
                CLRDataTypeName = attribute.CLRDataTypeName,
                IsHidden = attribute.IsHidden,
                IsDate = attribute.IsDate,
                GeneratedName = attribute.GeneratedName,
                IsContainTimeZone = attribute.IsContainTimeZone,
                OriginName = attribute.OriginName,
                IsUnsupported = attribute.IsUnsupported
            };
        }
    }

    public class SecurityFilterViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Only the id of the source attribute is kept; it is null when the filter has no source
        /// attribute.
        /// </summary>
        public string? SourceAttributeId { get; set; }

        public ViewModelSecurityFilterOperator Operator { get; set; }

        public string ContextPropertyName { get; set; }

        public ViewModelSecurityFilterContextType ContextType { get; set; }

        /// <summary>
        /// Converts Operator and ContextType to their view model enums, and copies the id, name and
        /// context property name.
        /// </summary>
        public static SecurityFilterViewModel FromSecurityFilter(ISecurityFilter securityFilter)
        {
            return new SecurityFilterViewModel
            {
                Id = securityFilter.Id,
                Name = securityFilter.Name,
                SourceAttributeId = securityFilter.SourceAttribute?.Id,
                Operator = securityFilter.Operator.ToViewModel(),
                ContextPropertyName = securityFilter.ContextPropertyName,
                ContextType = securityFilter.ContextType.ToViewModel()
            };
        }
    }

    /// <summary>
    /// Each of these request classes wraps the connection details that the server operation needs
    /// for a single data source.
    /// </summary>
    public class TestConnectionRequestViewModel
    {
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
    }

    public class ListDataBasesRequestViewModel
    {
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
    }

    public class ListTableNamesRequestViewModel
    {
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
    }

    /// <summary>
    /// Same as the single-source table listing, but carries several data sources in one request.
    /// </summary>
    public class ListMultipleDsTableNamesRequestViewModel
    {
        public List<DataSourceInfoViewModel> DataSourceInfos { get; set; }
    }

    public class ListColumnNamesRequestViewModel
    {
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
        /// <summary>
        /// Identifies the table or query whose columns are requested, within the given data source.
        /// </summary>
        public EntityBindingViewModel EntityBinding { get; set; }
    }

    public class AutoCreateModelRequestViewModel
    {
        /// <summary>
        /// Nullable, so a model can be requested without connection details.
        /// </summary>
        public DataSourceInfoViewModel? DataSourceInfo { get; set; }

        public AutoCreateModelOptionsViewModel Options { get; set; }

        public ViewModelModelType ModelType { get; set; }
    }

    public class ValidateEntityBindingRequestViewModel
    {
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
        public EntityBindingViewModel EntityBinding { get; set; }
        public ViewModelModelType ModelType { get; set; }
    }

    /// <summary>
    /// Pairs an entity view with the data packet to check against it.
    /// </summary>
    public class ValidateLocalEntityDataRequestViewModel
    {
        public EntityViewModel Entity { get; set; }
        public DataPacketViewModel DataPacket { get; set; }
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
    }

    public class PreviewEntityDataViewModel
    {
        public string? DocumentId { get; set; }
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
        public PreviewEntityViewModel PreviewEntity { get; set; }
        /// <summary>
        /// Filters use the flat PreviewSecurityFilterViewModel, which carries ids and names rather
        /// than object references.
        /// </summary>
        public PreviewSecurityFilterViewModel[] Filters { get; set; }
        public object[]? FilterValues { get; set; }
        /// <summary>
        /// Nullable, so the request can leave the row count unset.
        /// </summary>
        public int? RowLimit { get; set; }
    }

    /// <summary>
    /// Flat form of a security filter, holding the source attribute and entity as strings so a
    /// preview can be run without a loaded model.
    /// </summary>
    public class PreviewSecurityFilterViewModel
    {
        public string Id { get; set; }
        public string ContextPropertyName { get; set; }
        public ViewModelSecurityFilterContextType ContextType { get; set; }
        public ViewModelSecurityFilterOperator Operator { get; set; }
        public string SourceAttribute { get; set; }
        public string SourceAttributeId { get; set; }
        public string SourceEntityId { get; set; }
    }

    public class ValidateAttributeBindingRequestViewModel
    {
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
        public AttributeBindingViewModel AttributeBinding { get; set; }
        /// <summary>
        /// Carries the entity's other attribute bindings so the one being validated can be checked
        /// alongside them.
        /// </summary>
        public AttributeBindingViewModel[] OtherAttributeBindings { get; set; }
        public EntityBindingViewModel EntityBinding { get; set; }
    }

    public class ValidateIncrementalSettingRequestViewModel
    {
        public DataSourceInfoViewModel DataSourceInfo { get; set; }
        public AttributeBindingViewModel AttributeBinding { get; set; }
        public EntityBindingViewModel EntityBinding { get; set; }
    }

    public class ValidateModelRequestViewModel
    {
        public List<DataSourceInfoViewModel> DataSourceInfos { get; set; }
        public ViewModelModelType ModelType { get; set; }
        public ModelViewModel Model { get; set; }
        /// <summary>
        /// Tells the server whether validation should also reach the database rather than only
        /// checking the model itself.
        /// </summary>
        public bool ValidateOnDatabase { get; set; }
        public List<IncrementalEntityViewModel> IncrementalEntities { get; set; }
        public List<CalculatedExpressionViewModel> CalculatedExpressions { get; set; }
    }

    public class SaveViewRequestModel
    {
        public List<DataSourceInfoViewModel> DataSourceInfos { get; set; }
        public ModelViewModel Model { get; set; }
        /// <summary>
        /// Data packets, designer view, title, comment and the incremental and calculated lists are
        /// all nullable, so a save may omit them.
        /// </summary>
        public List<DataPacketViewModel>? DataPackets { get; set; }
        public JObject? DesignerView { get; set; }
        public string? DocumentTitle { get; set; }
        public string? SaveComment { get; set; }
        public ViewModelModelType ModelType { get; set; }
        public List<IncrementalEntityViewModel>? IncrementalEntities { get; set; }
        public List<CalculatedExpressionViewModel>? CalculatedExpressions { get; set; }
    }

    /// <summary>
    /// Same shape as the save request, plus the id of the document being updated and an update
    /// comment in place of title and save comment.
    /// </summary>
    public class UpdateRequestViewModel
    {
        public string DocumentId { get; set; }
        public List<DataSourceInfoViewModel> DataSourceInfos { get; set; }
        public ModelViewModel Model { get; set; }
        public List<DataPacketViewModel>? DataPackets { get; set; }
        public JObject? DesignerView { get; set; }
        public string? UpdateComment { get; set; }
        public ViewModelModelType ModelType { get; set; }
        public List<IncrementalEntityViewModel>? IncrementalEntities { get; set; }
        public List<CalculatedExpressionViewModel>? CalculatedExpressions { get; set; }
    }

    public class LoadRequestViewModel
    {
        public string DocumentId { get; set; }
    }

    public class ValidateNameRequestViewModel
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }

    public class ValidateRelationRequestViewModel
    {
        public string? DocumentId { get; set; }
        public DataSourceInfoViewModel? DataSourceInfo { get; set; }
        public RelationViewModel Relation { get; set; }
        public EntityViewModel? SourceEntity { get; set; }
        public EntityViewModel? TargetEntity { get; set; }
    }

    /// <summary>
    /// The heartbeat and close requests name the document ModelDocId, while get-data and reload
    /// requests call it DocumentId; both pair it with a LockNo.
    /// </summary>
    public class HeartbeatRequestViewModel
    {
        public string ModelDocId { get; set; }

        public string LockNo { get; set; }
    }

    public class GetDataRequestViewModel
    {
        public string DocumentId { get; set; }

        public string LockNo { get; set; }

        public DataSourceInfoViewModel? DataSourceInfo { get; set; }

        /// <summary>
        /// Nullable, so the entity list may be omitted.
        /// </summary>
        public List<EntityViewModel>? Entities { get; set; }
    }

    public class CloseRequestViewModel
    {
        public string ModelDocId { get; set; }

        public string LockNo { get; set; }
    }

    public class ReloadRequestViewModel
    {
        public string DocumentId { get; set; }

        public string LockNo { get; set; }

        /// <summary>
        /// Unlike GetDataRequestViewModel, this request takes a list of data sources instead of a
        /// single one.
        /// </summary>
        public List<DataSourceInfoViewModel> DataSourceInfos { get; set; }
        public List<EntityViewModel>? Entities { get; set; }

        public List<IncrementalEntityViewModel>? IncrementalEntities { get; set; }

        public List<CalculatedExpressionViewModel>? CalculatedExpressions { get; set; }
    }


    public class CalculatedExpressionViewModel
    {
        public string EntityId { get; set; }
        public string Name { get; set; }
        public AttributeLogicalDataType DataType { get; set; }
        /// <summary>
        /// The only nullable member, so a calculated entry can be sent without expression text.
        /// </summary>
        public string? Expression { get; set; }
        public CalculatedExpressionType Type { get; set; }
        public bool IsHidden { get; set; }
        public bool IsError { get; set; }
    }

    /// <summary>
    /// Pairs an entity with the id of one of its attributes.
    /// </summary>
    public class IncrementalEntityViewModel
    {
        public string EntityId { get; set; }
        public string AttributeId { get; set; }
    }

    public class ValidateDataSourcesRequestViewModel
    {
        public string DocumentId { get; set; }
    }

    public class BatchRebuildModelsRequestViewModel
    {
        /// <summary>
        /// Several document ids can be sent in one request; results come back per document in
        /// BatchRebuildModelsResponseViewModel.
        /// </summary>
        public string[] DocumentIds { get; set; }
    }

    public class PortalReloadDataRequestViewModel
    {
        /// <summary>
        /// This property name starts with a lowercase letter, unlike the others in this document.
        /// </summary>
        public string[] entityIds { get; set; }
        public string[]? IncrementalEntityIds { get; set; }
    }
}
