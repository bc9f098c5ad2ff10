/*
 * Handles model-editor requests against a draft semantic model that is loaded per session from
 * draft storage: editing or removing an entity's relation (role), reading and updating model
 * properties, and private helpers that create or update attributes and entities. The public
 * handlers load the draft and find the target item, throwing EntityNotFoundException when it is
 * missing. They then apply the change, flag the draft as changed and answer 204 No Content. A new
 * connection string is first resolved and checked against a freshly generated data source view
 * before it is stored. The entity and attribute helpers insert a column, table, query or procedure
 * into the data source view before adding the semantic item bound to it.
 */
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using System;
using System.Net;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers;

using Migration;
using DataContracts;
using Servicing;
using System.Linq;
using Core;
using Data;
using GrapeCity.DataModel.RelationalProvider.Generation;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using ModelEditor;
using Resources;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using ProcedureParameterDescription = GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools.ProcedureParameterDescription;

public sealed partial class ModelEditorApi : IModelEditorApi
{
    /// <summary>
    /// Overwrites the role's editable properties with the contract's values. Null flags become
    /// false and a null cardinality becomes the enum default, so omitted fields reset the stored
    /// value rather than keep it.
    /// </summary>
    public void UpdateRelation(string id, Guid entityId, Guid relationId, UpdateRelationContract relation)
    {
        var model = GetSemanticModel(id);
        var entity = model.FindItem<Entity>(entityId);
        if (entity == null)
            throw new EntityNotFoundException($"Entity with id '{entityId}' not found");
        var modelRole = entity.Roles.FirstOrDefault(x => x.Id == relationId);
        if (modelRole == null)
            throw new EntityNotFoundException($"Relation for entity '{entityId}' with id '{relationId}' not found");

        // Validation runs before any assignment, so a request rejected here leaves the role
        // untouched.
        RelationEditorHelper.ValidateUpdateRelation(relation, entity, modelRole);

        // Both hidden-field sets are computed from the role's current HiddenFields before the role
        // is mutated, so the difference is taken against the original list.
        var fieldsToAdd = RelationEditorHelper.GetHiddenFieldsToAdd(model, modelRole, relation.HiddenFields);
        var fieldsToRemove = RelationEditorHelper.GetHiddenFieldsToRemove(modelRole, relation.HiddenFields);
        modelRole.Name = relation.Name;
        modelRole.Description = relation.Description;
        modelRole.Hidden = relation.Hidden ?? false;
        modelRole.Cardinality = relation.Cardinality ?? default;

        RelationEditorHelper.UpdateRecursion(modelRole, relation.Recursive ?? false, relation.IncludeSelf ?? false);

        // Applying the precomputed removals and then the additions brings HiddenFields in line
        // with the request without clearing and rebuilding the whole collection.
        fieldsToRemove.ForEach(f => modelRole.HiddenFields.Remove(f));
        fieldsToAdd.ForEach(f => modelRole.HiddenFields.Add(f));

        // Every mutating handler in this class flags the draft as changed for the session before
        // reporting 204 No Content.
        _modelDraftStorage.SetModelChanged(id, _session);
        SetStatusCode(HttpStatusCode.NoContent);
    }

    /// <summary>
    /// The role must belong to the given entity: a role id that exists only on another entity still
    /// yields a not-found error. The removal itself is delegated to the data source.
    /// </summary>
    public void RemoveRelation(string id, Guid entityId, Guid relationId)
    {
        SemanticModel model = GetSemanticModel(id);
        Entity? entity = model.FindItem<Entity>(entityId);
        if (entity == null)
            throw new EntityNotFoundException($"Entity with id '{entityId}' not found");
        var modelRole = entity.Roles.FirstOrDefault(x => x.Id == relationId);
        if (modelRole == null)
            throw new EntityNotFoundException($"Relation for entity '{entityId}' with id '{relationId}' not found");

        _modelEditorServiceProvider.SemanticModelDataSource.RemoveRole(modelRole);

        _modelDraftStorage.SetModelChanged(id, _session);
        SetStatusCode(HttpStatusCode.NoContent);
    }

    /// <summary>
    /// Returns the command timeout and connection string as the draft model reports them.
    /// UpdateProperties compares this same connection string value with the raw request string.
    /// </summary>
    public ModelProperties GetProperties(string id)
    {
        var session = _session;

        var model = _modelDraftStorage.GetSemanticModel(id, session);
        return new ModelProperties
        {
            CommandTimeout = model.GetCommandTimeout(),
            ConnectionString = model.GetConnectionString()
        };
    }

    public void UpdateProperties(string id, ModelProperties properties)
    {
        var session = _session;
        var model = _modelDraftStorage.GetSemanticModel(id, session);

        // A null or empty connection string is rejected before the model is touched.
        if (string.IsNullOrEmpty(properties.ConnectionString))
        {
            throw new ArsException("ConnectionStringNotProvided", "The connection string is not provided.");
        }

        // Only a string that differs (ordinal, case-sensitive) from the current one goes through
        // validation and replacement. The timeout is written in either case.
        if (properties.ConnectionString != model.GetConnectionString())
        {
            UpdateConnectionString(model, properties);
        }

        model.SetCommandTimeout(properties.CommandTimeout);
        _modelDraftStorage.SetModelChanged(id, session);

        // This handler commits the session explicitly after flagging the draft, which the relation
        // handlers above do not do.
        session.ApplyChanges();
        SetStatusCode(HttpStatusCode.NoContent);
    }

    /// <summary>
    /// Works only on the view's first data source. A SQLite provider (matched case-insensitively)
    /// refuses any non-empty new string. Tokens are resolved through the user context only for the
    /// compatibility check; the data source keeps the unresolved request string.
    /// </summary>
    private void UpdateConnectionString(SemanticModel semanticModel, ModelProperties properties)
    {
        var currentDsv = (RelationalDataSourceView)semanticModel.DataSourceView;
        var dataSource = currentDsv.DataSources[0];

        if (string.Equals(dataSource.Provider, "SQLITE", StringComparison.OrdinalIgnoreCase) &&
            !string.IsNullOrEmpty(properties.ConnectionString))
        {
            throw new ArsException("ModelConnectionStringCannotBeChanged", SR.ModelEditor_SqliteConnectionStringCannotBeChanged);
        }

        var newDsvConnectionString = ConnectionStringFacility.ReplaceTokens(properties.ConnectionString,
            _serviceProvider.GetSvc<IUserContextProvider>());

        // Validation precedes the assignment, so a failed check leaves the data source's
        // connection string as it was.
        ValidateDsvCompatibility(semanticModel, currentDsv, newDsvConnectionString, properties.CommandTimeout, _serviceProvider);

        dataSource.ConnectionString = properties.ConnectionString;
    }

    /// <summary>
    /// Builds a candidate view from a clone of the current first data source carrying the resolved
    /// connection string, so the live view is not altered. The checker then compares the current
    /// and candidate views, and the same timeout is used for generation and for the check.
    /// </summary>
    internal void ValidateDsvCompatibility(SemanticModel model,
        RelationalDataSourceView currentDsv,
        string newDsvConnectionString,
        int? timeout,
        IServiceProvider serviceProvider)
    {
        var currentDataSource = (RelationalDataSource)currentDsv.DataSources[0];
        var newDataSource = currentDataSource.Clone();
        newDataSource.ConnectionString = newDsvConnectionString;

        RelationalDataSourceView newDsv;
        try
        {
            // A GenerationException becomes an ArsException. When an inner exception exists, its
            // message is appended: the failure text, then the details text, ". ", and the inner
            // message.
            newDsv = (RelationalDataSourceView)DataSourceViewManager.GenerateDataSourceView(newDataSource, timeout, false, false, null);
        }
        catch (GenerationException e)
        {
            var errorMessage = SR.ModelEditor_DatabaseProcessingFailed;

            if (e.InnerException != null)
            {
                errorMessage += $@"{SR.ModelEditor_DatabaseProcessingFailDetails}. {e.InnerException.Message}";
            }

            throw new ArsException("ModelConnectionStringValidation", errorMessage);
        }

        // Procedure parameters are read from the existing model, while procedure columns come from
        // the candidate view.
        var checker = new ModelEditor.DsvCompatibilityChecking.DsvCompatibilityChecker(
            new ModelEditor.DsvCompatibilityChecking.ProcedureParametersProvider(model, serviceProvider),
            new ModelEditor.DsvCompatibilityChecking.ProcedureColumnsProvider(newDsv),
            serviceProvider);
        checker.Check(currentDsv, newDsv, timeout);
    }

    /// <summary>
    /// Same draft lookup that GetProperties and UpdateProperties perform inline, bound to the
    /// current session.
    /// </summary>
    private SemanticModel GetSemanticModel(string modelId)
    {
        return _modelDraftStorage.GetSemanticModel(modelId, _session);
    }

    /// <summary>
    /// Copies the request's values onto an existing attribute and rebuilds its backing column when
    /// the expression has changed. The model and entity id are needed only for that rebuild.
    /// </summary>
    private void UpdateAttribute(SemanticModel model, Guid entityId, UpdateAttributeContract newAttribute,
        Attribute attribute, LogicalColumn? logicalColumn)
    {
        attribute.Name = newAttribute.Name;
        attribute.Description = newAttribute.Description;
        attribute.Format = newAttribute.Format;
        attribute.ValueSelection = newAttribute.ValueSelection.Value;

        // All five boolean flags are required; any null rejects the request as invalid.
        if (newAttribute.DiscourageGrouping == null || newAttribute.Hidden == null || 
            newAttribute.IsAggregate == null || newAttribute.Nullable == null || newAttribute.SupportsNull == null)
            throw new InvalidRequestException("Missing required properties");

        attribute.DiscourageGrouping = newAttribute.DiscourageGrouping.Value;
        attribute.Hidden = newAttribute.Hidden.Value;
        attribute.IsAggregate = newAttribute.IsAggregate.Value;
        attribute.Nullable = newAttribute.Nullable.Value;
        attribute.SupportsNull = newAttribute.SupportsNull.Value;

        // Text attributes additionally require SupportsBlank. For other data types the property is
        // ignored.
        if (attribute.DataType == DataType.Text)
        {
            if (newAttribute.SupportsBlank != null)
            {
                attribute.SupportsBlank = newAttribute.SupportsBlank.Value;
            }
            else
            {
                throw new InvalidRequestException("Missing SupportsBlank property.");
            }
        }

        // The logical data type is applied only to numeric attributes that are not variations. A
        // missing value becomes General, and so does DynamicAttribute.
        if (attribute.DataType == DataType.Number && attribute.VariationOf == null)
        {
            var logicalDataType = newAttribute.LogicalDataType ?? LogicalDataType.General;

            //The TSM doesn't allow us to specify DynamicAttribute here, so fix it.
            attribute.LogicalDataType = logicalDataType == LogicalDataType.DynamicAttribute
                ? LogicalDataType.General
                : logicalDataType;
        }

        // The column is rebuilt only when the attribute has a logical column and its
        // ExpressionText differs from the request. For example, an attribute without a logical
        // column ignores a changed expression.
        var recreateColumn = logicalColumn != null && logicalColumn.ExpressionText != newAttribute.ExpressionText;

        if (recreateColumn)
        {
            // The old column is deleted before the replacement is inserted. The binding is then
            // pointed at the name the insert returns rather than the old DbColumnName.
            ColumnsDataSource.DeleteColumn(model, entityId, logicalColumn!.DbColumnName);

            var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
            var generatorFactory = _modelEditorServiceProvider.GeneratorFactory;

            var newLogicalColumnName = ColumnsDataSource.InsertColumn(generatorFactory, userContextProvider
                , model, entityId.ToString(), newAttribute.Name, newAttribute.ExpressionText, false, newAttribute.Description);

            attribute.Binding = new ColumnBinding(newLogicalColumnName);
        }
    }

    /// <summary>
    /// Walks the top-level attributes in order, checking each one's id before its variations' ids;
    /// the first match wins. Throws not-found when nothing matches.
    /// </summary>
    private Attribute GetAttribute(Entity entity, Guid attributeId)
    {
        foreach (var item in entity.Attributes)
        {
            if (item.Id == attributeId)
                return item;
            var variation = item.Variations.FirstOrDefault(x => x.Id == attributeId);
            if (variation != null)
                return variation;
        }
        throw new EntityNotFoundException($"Attribute for entity {entity.Id} with id {attributeId} not found");
    }

    /// <summary>
    /// Parses the expression with _bindingPathRegex into a comma-separated path group and an
    /// attributeId group; a non-match throws InvalidOperationException. An empty path splits into
    /// one empty element and is normalised: "" gives [] rather than [""]. The new attribute's id is
    /// generated here and returned.
    /// </summary>
    private string CreateAttributeBySelector(SemanticModel model, Entity entity, NewAttributeContract newAttribute)
    {
        var regex = _bindingPathRegex;
        var match = regex.Match(newAttribute.Expression);
        if (!match.Success)
            throw new InvalidOperationException("Incorrect attribute selector");
        var path = match.Groups["path"].Value;
        var attributeId = match.Groups["attributeId"].Value;
        var paths = path.Split(',');
        if (paths.Length == 1 && string.IsNullOrEmpty(paths[0]))
            paths = new string[0];
        var generatorFactory = _modelEditorServiceProvider.GeneratorFactory;
        var attributeIdGuid = Guid.NewGuid();
        SemanticModelDataSource.InsertAttribute(generatorFactory, model, entity.Id.ToString(), paths, attributeId,
            newAttribute.Name, newAttribute.Description, attributeIdGuid);
        return attributeIdGuid.ToString();
    }

    /// <summary>
    /// Inserts a logical column from the expression, passing isBinding through, then an attribute
    /// bound to that column. The returned id is found by looking up the entity and attribute by
    /// name in the resulting model, so both names must resolve there.
    /// </summary>
    private string CreateAttribute(SemanticModel model, Entity entity, NewAttributeContract newAttribute,
        bool isBinding)
    {
        var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
        var generatorFactory = _modelEditorServiceProvider.GeneratorFactory;
        var logicalColumnName = ColumnsDataSource.InsertColumn(generatorFactory, userContextProvider, model, entity.Id.ToString()
            , newAttribute.Name, newAttribute.Expression, isBinding, newAttribute.Description);

        var resultModel = SemanticModelDataSource.InsertAttribute(generatorFactory, model, entity.Id.ToString(),
            logicalColumnName, newAttribute.Name, newAttribute.Description);

        var modelAttribute = resultModel.Entities.Find(entity.Name)!.Attributes.Find(newAttribute.Name);
        return modelAttribute!.Id.ToString();
    }

    /// <summary>
    /// Entity parameters are built only when both the procedure parameter info and the request's
    /// parameters are present. The binding type chooses which data-source table is created before
    /// the semantic entity is inserted on top of it.
    /// </summary>
    private Entity CreateEntity(SemanticModel model, NewEntityContract newEntity,
        IEnumerable<ProcedureParameterInfo>? parameterInfos)
    {
        var procedureParameters = parameterInfos?.ToArray();
        var technicalNameParameters = procedureParameters == null || newEntity.Parameters == null
            ? null
            : CreateEntityParameters(model, procedureParameters, newEntity.Parameters).ToArray();

        var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
        var generatorFactory = _modelEditorServiceProvider.GeneratorFactory;

        string tableId;
        switch (newEntity.BindingType)
        {
            case TableType.Table:
            case TableType.View:
                tableId = TablesDataSource.InsertTable(generatorFactory, userContextProvider, model, newEntity.Name
                    , newEntity.Description, newEntity.Binding, newEntity.BindingType);
                break;
            case TableType.Query:
                tableId = TablesDataSource.InsertQuery(generatorFactory, userContextProvider, model, newEntity.Name
                    , newEntity.Description, newEntity.Binding, newEntity.Query);
                break;
            case TableType.StoredProcedure:
                // A stored procedure lacking either parameter source is inserted with an empty
                // parameter list.
                IEnumerable<ProcedureParameterDescription> parameters = newEntity.Parameters == null || procedureParameters == null
                    ? new ProcedureParameterDescription[0]
                    : CreateProcedureParameterDescriptions(newEntity, procedureParameters);

                tableId = ProcedureDataSource.InsertProcedure(generatorFactory, userContextProvider, model
                    , newEntity.Name, newEntity.Description, newEntity.Binding, parameters);
                break;
            default:
                // Any other binding type is rejected before anything is inserted into the model.
                throw new InvalidRequestException($"Unknow or unsupported binding type {newEntity.BindingType}");
        }

        var resultModel = SemanticModelDataSource.InsertEntity(generatorFactory, model, tableId, newEntity.Name, newEntity.Description);
        // The entity is found by name in the returned model and the lookup result is returned as
        // is. Parameters are attached only when it was found and at least one parameter was built.
        var entity = resultModel.Entities.Find(newEntity.Name);

        if (entity != null && technicalNameParameters != null && technicalNameParameters.Any())
            entity.Parameters.AddRange(technicalNameParameters);
        return entity;
    }

    /// <summary>
    /// The three attribute-reference lists are resolved before the entity is modified. For
    /// stored-procedure bindings, the procedure is regenerated with the evaluated parameter values
    /// before the entity parameters are updated. Scalar properties are copied afterwards, and each
    /// reference list is replaced.
    /// </summary>
    private void UpdateEntity(SemanticModel model, Entity entity, UpdateEntityContract newEntity)
    {
        var defaultAggregateAttributes = CreateAttributeRefrences(model, entity, newEntity.DefaultAggregateAttributes, "Default Aggregate Attributes", false, true);
        var defaultDetailAttributes = CreateAttributeRefrences(model, entity, newEntity.DefaultDetailAttributes, "Default Detail Attributes", true, true);
        var identifyingAttributes = CreateAttributeRefrences(model, entity, newEntity.IdentifyingAttributes, "Identifying Attributes", true, false);

        var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
        var table = dataSourceView.Tables.Find(entity.Binding.Name);

        if (table is StoredProcedureTable storedProcedureTable)
        {
            var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();

            var parameters = GetProcedureParameterInfo(entity.Binding.Name, dataSourceView);
            var technicalNameParameters = CreateEntityParameters(model, parameters, newEntity.Parameters!).ToArray();

            // Each parameter's value, or its default when the value is null, goes through the
            // evaluation service to produce the argument passed to the procedure.
            var procedureParameters = technicalNameParameters
                .Select(p => new ProcedureParameterDescription(p.Name,
                    _modelEditorServiceProvider.EvaluationService.Evaluate(p.Value ?? p.DefaultValue)));

            //Try to update procedure first in order not to break the model.
            ProcedureDataSource.UpdateProcedure(_modelEditorServiceProvider.GeneratorFactory, userContextProvider,
                model, storedProcedureTable, procedureParameters);

            SemanticModelDataSource.UpdateEntityParameters(model, entity, technicalNameParameters);
        }

        entity.Name = newEntity.Name;
        entity.Description = newEntity.Description;
        entity.CollectionName = newEntity.CollectionName;
        entity.Hidden = newEntity.Hidden;

        entity.SetCollapseInRelations(newEntity.CollapseInRelations);

        // The lists are replaced wholesale with the references computed at the start, not merged
        // with their current contents.
        entity.DefaultAggregateAttributes.Clear();
        entity.DefaultDetailAttributes.Clear();
        entity.IdentifyingAttributes.Clear();
        entity.DefaultAggregateAttributes.AddRange(defaultAggregateAttributes);
        entity.DefaultDetailAttributes.AddRange(defaultDetailAttributes);
        entity.IdentifyingAttributes.AddRange(identifyingAttributes);
    }
}
