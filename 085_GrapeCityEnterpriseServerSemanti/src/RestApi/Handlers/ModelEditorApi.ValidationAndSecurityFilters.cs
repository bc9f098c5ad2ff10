/*
 * Validates Model Editor requests and builds the relation, entity-schema and security-filter
 * objects that the other ModelEditorApi handlers need. The Validate* methods check incoming
 * contracts and reject bad input with InvalidRequestException, before any model changes.
 * ValidateEntitySchema opens a schema-only reader through GetSchemaDataReader, which picks a
 * table, query or stored-procedure source by binding type, and feeds it procedure parameters made
 * by matching the contract's parameters to the database parameter infos. CreateSecurityFilter
 * either reuses an existing filter attribute or builds a boolean filter that compares an attribute
 * with a GetUserValue call. CreateAttributeRefrences and the security-filter code turn "relation
 * ids + attribute id" paths into AttributeReference objects by walking roles from entity to
 * entity.
 */
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.Enterprise.Server.Semantic.Core;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Server.Semantic.Validation;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    /// <summary>
    /// Model Editor API handler. Provides functions for model editing.
    /// </summary>
    public sealed partial class ModelEditorApi : IModelEditorApi
    {
        /// <summary>
        /// Gets a relation by specified role.
        /// </summary>
        /// <param name="semanticModel">The semantic model.</param>
        /// <param name="role">The source role.</param>
        /// <returns>
        /// A reference to <see cref="RelationContract"/> instance if role contains valid relation; otherwise <c>null</c>
        /// </returns>
        public RelationContract GetRelation(SemanticModel semanticModel, Role role)
        {
            // A role with no relation gives null instead of an error. Once a relation exists, both
            // of its ends must map to entities in the model, or EntityNotFoundException is thrown.
            var relation = role.GetRelation();
            if (relation == null)
            {
                return null;
            }
            // The model's view is cast to a relational view, so any other view type fails here
            // with InvalidCastException.
            var dataSourceView = (RelationalDataSourceView)semanticModel.DataSourceView;
            var bindingFactory = _modelEditorServiceProvider.GeneratorFactory.CreateBindingFactory(dataSourceView);

            // Entities are matched by comparing their binding name with the name the binding
            // factory makes for the relation's table. If several entities share that name, the
            // first one wins.
            var sourceBindingName = bindingFactory.CreateBinding(relation.SourceTable).Name;
            var sourceEntity = semanticModel.Entities.FirstOrDefault(x => x.Binding.Name == sourceBindingName);
            if (sourceEntity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with binding {0} not found", sourceBindingName));
            }

            var destinationBindingName = bindingFactory.CreateBinding(relation.DestinationTable).Name;
            var destinationEntity = semanticModel.Entities.FirstOrDefault(x => x.Binding.Name == destinationBindingName);
            if (destinationEntity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with binding {0} not found", destinationBindingName));
            }

            // Recursive and IncludeSelf are false when the role has no Recursion settings. Binding
            // is null when the role has no binding. The column arrays keep the relation's column
            // order.
            var result = new RelationContract
            {
                Id = role.Id,
                Name = role.Name,
                Description = role.Description,
                Binding = role.Binding == null ? null : role.Binding.Name,
                Cardinality = role.Cardinality,
                IsLogical = (relation is LogicalRelation),
                Hidden = role.Hidden,
                Recursive = role.Recursion != null ? role.Recursion.Recursive : false,
                IncludeSelf = role.Recursion != null ? role.Recursion.IncludeSelf : false,
                HiddenFields = role.HiddenFields.Select(x => x.FieldId).ToArray(),
                SourceEntityId = sourceEntity.Id,
                SourceColumns = relation.SourceColumns.Select(x => x.DbColumnName).ToArray(),
                TargetEntityId = destinationEntity.Id,
                TargetColumns = relation.DestinationColumns.Select(x => x.DbColumnName).ToArray()
            };
            return result;
        }

        private void ValidateEntitySchema(SemanticModel model, NewEntityContract newEntity, IEnumerable<ProcedureParameterInfo> parameterInfos)
        {
            // Parameter descriptions are built only when both the contract's parameters and the
            // database parameter infos are present. Otherwise the source is probed with an empty
            // array. The descriptions come from a deferred Select, so a name mismatch or
            // conversion error is thrown only when the parameters are enumerated during the call
            // below.
            var parameters = newEntity.Parameters != null && parameterInfos != null
                ? CreateProcedureParameterDescriptions(newEntity, parameterInfos)
                : new ProcedureParameterDescription[0];

            // SchemaOnly asks only for the result shape, so the check reads column metadata rather
            // than data rows.
            var reader = GetSchemaDataReader(model, newEntity.BindingType, newEntity.Binding, newEntity.Query, parameters, GetDataBehavior.SchemaOnly);

            // The using block disposes the reader even when one of the checks below throws.
            using (reader)
            {
                try
                {
                    // Any provider error from the first read becomes an InvalidRequestException
                    // that carries only the original message text.
                    reader.Read();
                }
                catch (Exception exc)
                {
                    throw new InvalidRequestException("Query data could not be read. Exception: " + exc.Message);
                }

                // Only items of the relational Column type are counted, so a result whose schema
                // has no such columns is rejected as empty.
                var columns = reader.GetSchema().OfType<GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Column>().ToArray();
                if (!columns.Any())
                {
                    throw new InvalidRequestException("Selected query is not valid because it has empty result set.");
                }

                // A second result set makes the entity ambiguous, so it is rejected even though
                // the first set was valid.
                if (reader.NextResult())
                {
                    throw new InvalidRequestException("Selected query is not valid because it has multiple result sets.");
                }
            }
        }

        private IDataReader GetSchemaDataReader(SemanticModel model, TableType tableType, string binding, string query, IEnumerable<ProcedureParameterDescription> parameters, GetDataBehavior behavior)
        {
            // The user context provider is resolved on each call, so the data sources run under
            // the current request's user context.
            var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
            var generatorFactory = _modelEditorServiceProvider.GeneratorFactory;
            switch (tableType)
            {
                case TableType.Table:
                case TableType.View:
                    return TablesDataSource.GetTableData(generatorFactory, userContextProvider, model, binding, behavior);
                case TableType.Query:
                    // When the query text is just the formatted binding, it is replaced by an
                    // empty string before GetQueryData is called.
                    if (!string.IsNullOrEmpty(binding) && query == binding.FormatBinding()) query = string.Empty;
                    return TablesDataSource.GetQueryData(generatorFactory, userContextProvider, model, binding, query, behavior);
                case TableType.StoredProcedure:
                    return ProcedureDataSource.GetData(userContextProvider, model, binding, parameters, behavior);
                default:
                    // Any other TableType value throws NotSupportedException.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// ProcedureDataSource.SelectProcedure returning null means the procedure's schema could
        /// not be resolved, and that is reported as a request error. On success the parameters are
        /// copied into a new array.
        /// </summary>
        public ProcedureParameterInfo[] GetProcedureParameterInfo(string binding, DataSourceView dataSourceView)
        {
            var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
            var descriptor = ProcedureDataSource.SelectProcedure(_modelEditorServiceProvider.GeneratorFactory, userContextProvider, dataSourceView, binding);
            if (descriptor == null)
            {
                throw new InvalidRequestException("The procedure schema cannot be resolved. " +
                                                  "It could happen if the procedure doesn't exist in the database or the type of a parameter or a column is not supported.");
            }

            return descriptor.Parameters.ToArray();
        }

        private IEnumerable<ProcedureParameterDescription> CreateProcedureParameterDescriptions(NewEntityContract newEntity, IEnumerable<ProcedureParameterInfo> parameterInfos)
        {
            // Each contract parameter must match a database parameter by exact, case-sensitive
            // name. A prompt's default value is used in place of Value. The value is then
            // converted to an ordinal value using the database parameter's data type.
            return newEntity.Parameters.Select(parameter =>
            {
                var parameterInfo = parameterInfos.FirstOrDefault(c => c.Name == parameter.Name);
                if (parameterInfo == null) throw new InvalidRequestException("Cannot create ParameterDescription for provided schema");
                var value = parameter.PromptDescription != null ? parameter.PromptDescription.DefaultValue.Value : parameter.Value;
                var ordinalValue = SemanticExpressionHelper.GetOrdinalValueFromParameterValue(value, parameterInfo.DataType, parameter.Name, _serviceProvider);
                return new ProcedureParameterDescription(parameter.Name, ordinalValue);
            });
        }

        private static AttributeReference CreateSecurityFilter(SemanticModel model, Entity entity, UpdateSecurityFilterContract securityFilter)
        {
            // ExistingFilterPath takes precedence over AttributePath. The same field also decides
            // below whether the filter is reused or built from an expression.
            if (securityFilter == null) throw new ArgumentNullException("securityFilter");

            string[] relationIds;
            string attributeId;
            var path = securityFilter.ExistingFilterPath ?? securityFilter.AttributePath;
            ParsePath(path, out relationIds, out attributeId);

            // An attribute id that is not a valid GUID string throws FormatException from the Guid
            // constructor, not the InvalidRequestException used for an unknown id.
            var attribute = model.FindItem<Attribute>(new Guid(attributeId));
            if (attribute == null) throw new InvalidRequestException(string.Format("Invalid security filter path. Attribute with id {0} not found", attributeId));

            var result = securityFilter.ExistingFilterPath != null ?
                CreateSecurityFilterByExisting(model, entity, attribute, relationIds) :
                CreateSecurityFilterByExpression(entity, attribute, relationIds, securityFilter);

            return result;
        }

        private static AttributeReference CreateSecurityFilterByExisting(SemanticModel model, Entity entity, Attribute attribute, IEnumerable<string> relationIds)
        {
            // The existing filter must be one that GetEntitiesBySecurityFilter returns at least
            // one entity for. Otherwise the request is refused.
            var entityCount = model.GetEntitiesBySecurityFilter(attribute).Count();
            if (entityCount == 0)
            {
                throw new InvalidRequestException(string.Format("Existing filter with attribute id {0} not found", attribute.Id));
            }
            // If this entity already uses the same attribute as its default filter, that reference
            // is returned unchanged, so its path is kept. Otherwise a new reference is made with
            // the role path resolved from the relation ids.
            if (entity.DefaultSecurityFilter != null && entity.DefaultSecurityFilter.Attribute == attribute)
            {
                return entity.DefaultSecurityFilter;
            }
            Entity relatedEntity;
            var rolePath = SemanticModelDataSource.ResolveRolePath(entity, relationIds, out relatedEntity);
            var reference = new AttributeReference(attribute);
            reference.Path.AddRange(rolePath);
            return reference;
        }

        private static AttributeReference CreateSecurityFilterByExpression(Entity entity, Attribute attribute, IEnumerable<string> relationIds, UpdateSecurityFilterContract securityFilter)
        {
            // securityFilter.Expression = "UserContext.<key>"
            var securityFilterExpression = securityFilter.Expression;
            // For example, "UserContext.Region" passes this check and becomes
            // GetUserValue("Region") below. Text with any other prefix is rejected.
            if (!securityFilterExpression.StartsWith("UserContext.", StringComparison.InvariantCulture))
            {
                throw new InvalidRequestException(string.Format("Invalid security filter expression: \"{0}\". It should start from {1}", securityFilterExpression, "UserContext."));
            }

            var getUserValueExpression = SemanticExpressionHelper.NewFunction("GetUserValue", new[]
            {
                SemanticExpressionHelper.NewLiteral(securityFilterExpression.Substring("UserContext.".Length))
            });

            try
            {
                // GetUserValue yields a string, which is cast to the attribute's type. Only an
                // InvalidCastException is turned into a request error; other exceptions pass
                // through.
                getUserValueExpression = SemanticExpressionHelper.CastStringToSemanticType(getUserValueExpression, attribute.DataType);
            }
            catch (InvalidCastException)
            {
                throw new InvalidRequestException(string.Format("Can not use attribute {0} with '{1}' data type in security filter.", attribute.Name, attribute.DataType));
            }

            var attributeReferenceExpression = SemanticModelDataSource.CreateAttributeReferenceExpression(entity, attribute, relationIds);

            // The predicate is a function named by the contract's Operation, applied to the
            // attribute reference and the user value in that order. The operation name is not
            // checked here.
            var securityFilterPredicate = SemanticExpressionHelper.NewFunction(securityFilter.Operation, new[] { attributeReferenceExpression, getUserValueExpression });
            // If the entity's current filter attribute belongs to this same entity, it is edited
            // in place, overwriting its name and expression. Otherwise a new hidden, nullable,
            // boolean filter attribute is created.
            var typeOfAttribute = entity.DefaultSecurityFilter != null
                ? entity.DefaultSecurityFilter.Attribute
                : null;
            var newSecurityFilterAttribute = typeOfAttribute == null || typeOfAttribute.Entity != entity
                ? new Attribute
                {
                    IsFilter = true,
                    DataType = DataType.Boolean,
                    Hidden = true,
                    Nullable = true,
                }
                : typeOfAttribute;
            newSecurityFilterAttribute.Name = securityFilter.FilterName;
            newSecurityFilterAttribute.Expression = securityFilterPredicate;
            return new AttributeReference(newSecurityFilterAttribute);
        }

        private static void RemoveSecurityFilter(SemanticModel model, Entity entity)
        {
            // With no default filter this does nothing. A filter reference with no attribute is
            // simply cleared.
            if (entity.DefaultSecurityFilter == null) return;

            var filterAttribute = entity.DefaultSecurityFilter.Attribute;
            if (filterAttribute == null)
            {
                entity.DefaultSecurityFilter = null;
                return;
            }

            // Removal is allowed only when exactly one entity uses the filter attribute. For
            // example, an attribute used by two entities throws, and the message lists both
            // entities by their string form. Zero users also throws.
            var entities = model.GetEntitiesBySecurityFilter(filterAttribute).ToArray();
            var ids = string.Join(", ", entities);
            if (entities.Length != 1) throw new InvalidRequestException(string.Format("Can not remove security filter. He used in entities {0}", ids));
            entity.DefaultSecurityFilter = null;
        }

        private static void ValidateModel(byte[] data, IUserContextProvider getUserContext)
        {
            // Only fatal errors stop the request; a result with non-fatal findings passes.
            if (getUserContext == null) throw new ArgumentNullException("getUserContext");
            var result = ValidateImpl.ValidateModel(data, getUserContext);
            if (result.HasFatalErrors) throw new ValidationException(result);
        }

        private static void ValidateModelItem(ModelItemContract modelItem)
        {
            if (modelItem == null) throw new ArgumentNullException("modelItem");
            // A name is required and must match _nameValidationRegex. A null description is
            // skipped, but an empty one is still tested against _descriptionValidationRegex.
            if (string.IsNullOrEmpty(modelItem.Name) || !_nameValidationRegex.IsMatch(modelItem.Name))
                throw new InvalidRequestException("The name of the item is required and should not contain special characters.");
            if (modelItem.Description != null && !_descriptionValidationRegex.IsMatch(modelItem.Description))
                throw new InvalidRequestException("The item description should not contain special characters.");
        }

        private static void ValidateNewEntity(NewEntityContract newEntity)
        {
            if (newEntity == null) throw new ArgumentNullException("newEntity");
            ValidateModelItem(newEntity);
            // A binding is required for every type except Query, which needs query text instead.
            // Stored procedures also need valid parameters.
            if (newEntity.BindingType != TableType.Query && string.IsNullOrEmpty(newEntity.Binding))
                throw new InvalidRequestException("The entity binding must be specified.");
            if (newEntity.BindingType == TableType.Query && string.IsNullOrEmpty(newEntity.Query))
                throw new InvalidRequestException("The entity query must be specified.");
            if (newEntity.BindingType == TableType.StoredProcedure) ValidateProcedureParameters(newEntity.Parameters);
        }

        private static void ValidateUpdateEntity(RelationalDataSourceView dataSourceView, Entity targetEntity, UpdateEntityContract newEntity)
        {
            // The security filter may be absent. The default attribute arrays may be empty but not
            // null. At least one identifying attribute is required.
            ValidateModelItem(newEntity);
            ValidateUpdateSecurityFilter(newEntity.SecurityFilter);
            if (newEntity.DefaultAggregateAttributes == null) throw new InvalidRequestException("The default aggregate attributes must be specified.");
            if (newEntity.DefaultDetailAttributes == null) throw new InvalidRequestException("The default detail attributes must be specified.");
            if (newEntity.IdentifyingAttributes == null || newEntity.IdentifyingAttributes.Length == 0)
                throw new InvalidRequestException("The identifying attributes must be specified.");

            // Parameters are checked only when the entity's bound table is a StoredProcedureTable.
            // If the lookup finds another table type or nothing, the check is skipped.
            var table = dataSourceView.Tables.Find(targetEntity.Binding.Name);
            var storedProcedure = table as StoredProcedureTable;
            if (storedProcedure != null)
            {
                ValidateProcedureParameters(newEntity.Parameters);
            }
        }

        private static void ValidateUpdateSecurityFilter(UpdateSecurityFilterContract securityFilter)
        {
            // A null contract means no filter is requested, so nothing is checked. When an
            // existing filter path is given, AttributePath and Expression are not needed, which
            // matches CreateSecurityFilter ignoring them in that case.
            if (securityFilter == null) return;
            if (securityFilter.FilterName == null) throw new InvalidRequestException("The security filter name must be specified.");
            if (securityFilter.ExistingFilterPath != null) return;
            if (securityFilter.AttributePath == null) throw new InvalidRequestException("The security filter attribute must be specified.");
            if (securityFilter.Expression == null) throw new InvalidRequestException("The esecurity filter xpression must be specified.");
        }

        private static void ValidateProcedureParameters(IEnumerable<ParameterContract> parameters)
        {
            // A null list is rejected, but an empty list passes. Each parameter needs a name and
            // exactly one of a value or a prompt. A prompt may not have both an attribute
            // reference and a list of valid values.
            if (parameters == null) throw new InvalidRequestException("Parameters must be specified for stored procedure entity.");
            foreach (var parameter in parameters)
            {
                if (string.IsNullOrEmpty(parameter.Name)) throw new InvalidRequestException("The parameter name must be specified.");
                if (parameter.PromptDescription == null && parameter.Value == null) throw new InvalidRequestException(string.Format("Value or prompt must be specified for the parameter '{0}'.", parameter.Name));
                if (parameter.PromptDescription != null && parameter.Value != null) throw new InvalidRequestException(string.Format("Either value or prompt must be specified for the parameter '{0}'.", parameter.Name));
                if (parameter.PromptDescription != null && parameter.PromptDescription.AttributeReference != null && parameter.PromptDescription.ValidValues != null)
                    throw new InvalidRequestException(string.Format("Either valid values or attribute reference must be specified for the parameter '{0}'.", parameter.Name));
            }
        }

        private static IEnumerable<AttributeReference> CreateAttributeRefrences(SemanticModel model, Entity entity, IEnumerable<string> attributesPath, string collectionName,
            bool allowNonAggregate, bool allowAggregate)
        {
            // The references are built into a list right away, so path errors are thrown at this
            // call rather than later. When both allow flags are false, every attribute is
            // rejected. collectionName is used only in error messages.
            var result = new List<AttributeReference>();
            foreach (var path in attributesPath)
            {
                string[] relationIds;
                string attributeId;
                ParsePath(path, out relationIds, out attributeId);
                var attribute = model.FindItem<Attribute>(new Guid(attributeId));
                if (attribute == null) throw new InvalidRequestException(string.Format("Invalid path. Attribute with id {0} not found", attributeId));
                if (!allowNonAggregate && !attribute.IsAggregate)
                    throw new InvalidRequestException(string.Format("This collection [{0}] doesn't allow non aggregate attributes [{1}].", collectionName, attribute.Name));
                if (!allowAggregate && attribute.IsAggregate)
                    throw new InvalidRequestException(string.Format("This collection [{0}] doesn't allow aggregate attributes [{1}].", collectionName, attribute.Name));
                Entity relatedEntity;
                // The local ResolveRolePath is used here, while the security-filter code above
                // uses SemanticModelDataSource.ResolveRolePath.
                var rolePath = ResolveRolePath(entity, relationIds, out relatedEntity);
                var r = new AttributeReference(attribute);
                r.Path.AddRange(rolePath);
                result.Add(r);
            }
            return result;
        }

        /// <summary>
        /// Resolves the role path.
        /// </summary>
        /// <param name="baseEntity">The base entity.</param>
        /// <param name="roleIds">The role IDs.</param>
        /// <param name="targetEntity">The target entity.</param>
        /// <returns>Path</returns>
        private static IEnumerable<RolePathItem> ResolveRolePath(Entity baseEntity, IEnumerable<string> roleIds, out Entity targetEntity)
        {
            if (baseEntity == null) throw new ArgumentNullException("baseEntity");
            if (roleIds == null) throw new ArgumentNullException("roleIds");

            // The walk starts at the base entity and, for each id, looks up the role among the
            // current entity's fields before moving on to that role's related entity. For example,
            // ids [r1, r2] give base → r1.RelatedEntity → r2.RelatedEntity. No ids give an empty
            // path with the target equal to the base entity. Failures throw a plain Exception, not
            // InvalidRequestException.
            targetEntity = baseEntity;
            var path = new List<RolePathItem>();
            foreach (var roleId in roleIds)
            {
                Guid roleGuid;
                if (!TryParse(roleId, out roleGuid))
                {
                    throw new Exception("The role path contains incorrect role ID.");
                }
                var role = targetEntity.Fields.Find(roleGuid) as Role;
                if (role == null)
                {
                    throw new Exception("The role path contains incorrect role.");
                }
                path.Add(new RolePathItem(role));
                targetEntity = role.RelatedEntity;
            }
            return path;
        }

        /// <summary>
        /// Tries to parse specified ID to GUID.
        /// </summary>
        /// <param name="id">The GUID ID.</param>
        /// <param name="guid">The guid out parameter.</param>
        /// <returns><c>true</c> if ID succeeded parsed to GUID; otherwise <c>false</c></returns>
        private static bool TryParse(string id, out Guid guid)
        {
            // Any exception from the Guid constructor is swallowed, including those for null or
            // badly formatted ids. The method then returns false, with guid left as Guid.Empty.
            guid = Guid.Empty;
            var result = false;
            try
            {
                guid = new Guid(id);
                result = true;
            }
            catch (Exception)
            {
                // ignored
            }

            return result;
        }
    }
}
