/*
 * Defines the response and status shapes that the analysis model server returns.
 * ModelingApiResponse is the outer envelope, with a success flag, an error code, an untyped Result
 * and an optional InnerError chain. InnerError can be produced from any Exception by implicit
 * conversion, which recursively converts the inner exceptions, so a thrown exception can be
 * assigned straight to an error field. Query state types report overall completion plus per-entity
 * progress for data loads and reloads. Entity info, validation and rebuild result types summarize
 * the outcome of each kind of operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// Result is typed object, so the payload's shape depends on the operation that filled it.
    /// </summary>
    internal class ModelingApiResponse
    {
        public bool Succeeded { get; set; }
        public int ErrorCode { get; set; }
        public object Result { get; set; }
        public InnerError InnerError { get; set; }

        /// <summary>
        /// The dictionaries and lists initialized to empty in this file let callers add entries
        /// without a null check.
        /// </summary>
        public Dictionary<string, string> ErrorDataDict { get; set; } = new();
    }

    /// <summary>
    /// Serializable description of an exception: error code, data, message, stack trace, and the
    /// inner exception's description in Inner.
    /// </summary>
    internal class InnerError
    {
        public int ErrorCode { get; set; }

        public Dictionary<string, string> ErrorDataDict { get; set; } = new();
        public string Message { get; set; }
        public string CallStack { get; set; }
        public InnerError Inner { get; set; }

        /// <summary>
        /// A null exception converts to null. The error code comes from a public int property named
        /// ErrorCode if one exists. Otherwise it comes from Data["_errorCode"] when that entry
        /// holds an int, and failing both it falls back to 98000. For example, a "_errorCode" entry
        /// stored as the string "5" is not an int, so the result is 98000. Data keys become strings
        /// and values become their ToString text or null; two keys with the same ToString text make
        /// ToDictionary throw. Assigning InnerException to Inner reuses this same conversion, which
        /// builds the whole chain down to a null.
        /// </summary>
        public static implicit operator InnerError(Exception exception)
        {
            return exception == null
                ? null
                : new()
                {
                    ErrorCode = exception.GetType().GetProperties().FirstOrDefault(p => p.Name.Equals("ErrorCode") && p.PropertyType == typeof(int)) is { } property
                        ? (property.GetValue(exception) as int?) ?? 98000
                        : exception.Data.Contains("_errorCode")
                            ? (exception.Data["_errorCode"] as int?) ?? 98000
                            : 98000,
                    ErrorDataDict = exception.Data.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => exception.Data[k]?.ToString()),
                    Message = exception.Message,
                    CallStack = exception.StackTrace,
                    Inner = exception.InnerException
                };
        }
    }

    /// <summary>
    /// Tables and views are returned as separate lists, both starting out empty.
    /// </summary>
    internal class ListTableNamesResponseViewModel
    {
        public List<TableNameViewModel> Tables { get; set; } = new();
        public List<ViewNameViewModel> Views { get; set; } = new();
    }

    internal class ListColumnNamesResponseViewModel
    {
        public List<ColumnNameViewModel> Columns { get; set; } = new();
    }

    internal class AutoCreateModelResponseViewModel
    {
        public ModelViewModel Model { get; set; }

        public DataSourceInfoViewModel DataSource { get; set; }
    }

    internal class AnalysisConfigurationResponseViewModel
    {
        public LocalEntityconfigurationResponseViewModel LocalEntityConfiguration { get; set; }
    }

    /// <summary>
    /// Row and column limits for local entity data.
    /// </summary>
    internal class LocalEntityconfigurationResponseViewModel
    {
        public int MaxRowCount { get; set; }

        public int MaxColumnCount { get; set; }
    }

    internal class ValidateLocalEntityDataResponseViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Binding { get; set; }

        public ViewModelEntityBindingType BindingType { get; set; }

        public bool IsHidden { get; set; } = false;

        public List<AttributeViewModel> Attributes { get; set; }

        /// <summary>
        /// Lists only the entity parameters reported as used, rather than all of them.
        /// </summary>
        public List<EntityParameterViewModel> UsedEntityParameters { get; set; }

        public string DataSourceId { get; set; }
    }

    internal class SaveViewResponseModel
    {
        public string NewDocumentId { get; set; }

        public string LockNo { get; set; }
    }

    internal class LoadViewResponseModel
    {
        public List<DataSourceInfoViewModel> DataSourceInfos { get; set; }
        public ModelViewModel Model { get; set; }
        public List<DataPacketViewModel> DataPackets { get; set; }
        public JObject DesignerView { get; set; }
        public string DocumentTitle { get; set; }
        public string LockNo { get; set; }
        public ViewModelModelType ModelType { get; set; }
        public List<IncrementalEntityViewModel> IncrementalEntityViewModels { get; set; }
        public List<CalculatedExpressionViewModel> CalculatedExpressionViewModels { get; set; }
    }

    internal class ColumnNameViewModel
    {
        public string Column { get; set; }

        public string Binding { get; set; }
    }

    internal class TableNameViewModel
    {
        public string Schema { get; set; }

        public string Table { get; set; }

        public string Alias { get; set; }

        public string Binding { get; set; }
    }

    internal class ViewNameViewModel
    {
        public string Schema { get; set; }

        public string Table { get; set; }

        public string Alias { get; set; }

        public string Binding { get; set; }
    }

    internal class LocalEntityValidationErrorCollection
    {
        public IList<string> NameOfWrongColumns { get; set; } = new List<string>();
    }

    /// <summary>
    /// Collects the ids of entities and attributes that failed validation against the database,
    /// along with the errors raised along the way.
    /// </summary>
    internal class DatabaseValidationErrorCollection
    {
        public IList<string> IdOfWrongEntities { get; set; } = new List<string>();

        public IList<string> IdOfWrongAttributes { get; set; } = new List<string>();

        public IList<InnerError> InnerErrors { get; set; } = new List<InnerError>();
    }

    /// <summary>
    /// Column metadata uses the modeling-layer AttributeLogicalDataType directly rather than a view
    /// model enum.
    /// </summary>
    internal class ColumnMetaResponseViewModel
    {
        public string Name { get; set; }

        public string Binding { get; set; }

        public AttributeLogicalDataType LogicalDataType { get; set; }

        public string CLRDataTypeName { get; set; }

        public bool IsUnique { get; set; }

        public bool IsNullable { get; set; }

        public bool IsHidden { get; set; }

        public bool? IsUnsupported { get; set; }
    }

    internal class HeartbeatResponseViewModel
    {
        public bool IsActive { get; set; }
    }

    internal class GetDataResponseViewModel
    {
        public string QueryId { get; set; }
    }

    /// <summary>
    /// Completed covers the whole query, while each EntityProcessViewModel reports one entity.
    /// </summary>
    internal class QueryGetDataState
    {
        public EntityProcessViewModel[] EntityProcesses { get; set; }

        public bool Completed { get; set; }
    }

    internal class EntityProcessViewModel
    {
        public string EntityId { get; set; }

        public bool Completed { get; set; }

        /// <summary>
        /// Nullable outcome fields stay null when they are not set, unlike the non-nullable
        /// Completed.
        /// </summary>
        public bool? Succeeded { get; set; }

        public Progress? Progress { get; set; }

        public int? ErrorCode { get; set; }

        public InnerError? InnerError { get; set; }

        public long? RowCount { get; set; }
    }

    internal class CloseResponseViewModel
    {
        public bool ReleaseLock { get; set; }
    }

    internal class ReloadDataResponseViewModel
    {
        public string QueryId { get; set; }
    }

    internal class QueryReloadDataState
    {
        public bool Completed { get; set; }

        public EntityProcessViewModel[] EntityProcesses { get; set; }
    }

    /// <summary>
    /// Wraps per-entity information: row count, last update time, incremental support and binding
    /// type.
    /// </summary>
    internal class GetEntitiesInfoResponseViewModel
    {
        public EntityInfo[] Infos { get; set; }
    }

    internal class EntityInfo
    {
        public string EntityId { get; set; }
        public long? RowCount { get; set; }
        public DateTime? LastUpdate { get; set; }
        public bool IsSupportedIncrementalUpdate { get; set; }
        public string? IncrementalAttributeId { get; set; }

        public ViewModelEntityBindingType BindingType { get; set; }
    }

    /// <summary>
    /// EntityInfo with the entity's display name added.
    /// </summary>
    internal class EntityInfoWithName : EntityInfo
    {
        public string EntityName { get; set; }
    }

    internal class ValidateDataSourcesResponseViewModel
    {
        public InvalidModelObj[] Invalids { get; set; }
    }

    /// <summary>
    /// Names one invalid model object; AttributeName is nullable, so the object may be an entity
    /// rather than one of its attributes.
    /// </summary>
    internal class InvalidModelObj
    {
        public string? AttributeName { get; set; }
        public string EntityName { get; set; }
        public string DataSourceName { get; set; }
        public ObjType ObjType { get; set; }
        public InvalidType InvalidType { get; set; }
    }

    internal class BatchRebuildModelsResponseViewModel
    {
        public RebuildResult[] Results { get; set; }
    }

    /// <summary>
    /// Outcome for one document in a batch rebuild, with the same error fields as
    /// ModelingApiResponse.
    /// </summary>
    internal class RebuildResult
    {
        public string DocumentId { get; set; }

        public bool Succeeded { get; set; }

        public int ErrorCode { get; set; }

        public Dictionary<string, string> ErrorDataDict { get; set; } = new();

        public InnerError? InnerError { get; set; }
    }

    internal class PortalReloadDataResponseViewModel
    {
        public string LockNo { get; set; }

        public string QueryId { get; set; }
    }

    /// <summary>
    /// Summary of a cached model document: id, title, modification time and creator.
    /// </summary>
    internal class CachedModelDocument
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public DateTime Modified { get; set; }

        public string CreatedBy { get; set; }
    }
}
