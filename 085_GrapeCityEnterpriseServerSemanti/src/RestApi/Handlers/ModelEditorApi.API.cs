/*
 * Exposes model-editor operations on a draft semantic model that is loaded from draft storage by
 * id and session on every call. Most methods handle an entity's default security filter: they read
 * its state for an editor, count the entities that share the same filter attribute, remove or save
 * it, and build trees of attributes eligible to act as a filter. Saving can take one of two
 * routes. It can point at an attribute that is already some entity's filter, or it can build a
 * hidden Boolean attribute that compares a model attribute with a user-context value. The save
 * path and the remove-all path mark the draft changed through SetModelChanged. Other methods list
 * entity sources from the relational data source view, read the user context, and validate the
 * serialized draft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
using GrapeCity.Enterprise.Server.Semantic.Management.Controls.ModelEditorImpl;
using GrapeCity.Enterprise.Server.Semantic.Management.Resources;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Server.Semantic.Validation;
using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Server.Semantic.Core;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using AttributeType = GrapeCity.DataModel.SemanticModeling.Definition.AttributeType;
using ValidationResult = GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts.ValidationResult;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    public sealed partial class ModelEditorApi
    {
        /// <summary>
        /// Projects each table or procedure that TablesDataSource.SelectTables returns for the
        /// model's data source view into a contract. The cast throws InvalidCastException if the
        /// view is not a RelationalDataSourceView. The Select is lazy, so the mapping runs only
        /// when the caller enumerates the result.
        /// </summary>
        public IEnumerable<EntitySourceContract> GetEntitySources(string id)
        {
            var semanticModel = _modelDraftStorage.GetSemanticModel(id, _session);
            var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
            return TablesDataSource.SelectTables(_modelEditorServiceProvider.GeneratorFactory, userContextProvider, (RelationalDataSourceView)semanticModel.DataSourceView).Select(info =>
            {
                // Procedures get the derived contract with their parameter list. DataTypeName is
                // null for a parameter that has no DataType.
                if (info is ProcedureInfo proc)
                {
                    return new ProcedureEntitySourceInfo
                    {
                        Binding = info.Binding,
                        Description = info.Description,
                        FriendlyName = info.FriendlyName,
                        IsRestricted = info.IsRestricted,
                        Type = info.Type,
                        Parameters = proc.Parameters.Select(p => new ProcedureEntitySourceParameterInfo
                        {
                            DataTypeName = p.DataType?.Name,
                            HasDefault = p.HasDefault,
                            Name = p.Name,
                            IsSupported = p.IsSupported
                        }).ToList()
                    };
                }
                else
                {
                    return new EntitySourceContract
                    {
                        Binding = info.Binding,
                        Description = info.Description,
                        FriendlyName = info.FriendlyName,
                        IsRestricted = info.IsRestricted,
                        Type = info.Type
                    };
                }
            });
        }

        /// <summary>
        /// Fills every field with a default first, so the early returns for an entity without a
        /// filter still carry usable values with IsNewFilter set to true.
        /// </summary>
        public SecurityFilterInfo GetSecurityFilterInfo(string id, Guid entityId)
        {
            var securityFilterInfo = new SecurityFilterInfo();
            if (entityId == Guid.Empty)
                throw new ArgumentNullException(nameof(entityId));

            var model = _modelDraftStorage.GetSemanticModel(id, _session);
            var entity = FindEntity(model, entityId);
            securityFilterInfo.FilterName = "Security Filter";
            securityFilterInfo.AttributeId = "";
            securityFilterInfo.AttributeName = "";
            securityFilterInfo.ExistingAttributeId = "";
            securityFilterInfo.ExistingAttributeName = "";
            securityFilterInfo.FunctionName = "EqualTo";
            // The user-context key defaults to the first available key, or to an empty string when
            // the context has none.
            securityFilterInfo.UserContextKey = GetUserContextKeys().FirstOrDefault() ?? "";
            securityFilterInfo.RefCounterMessage = "";
            securityFilterInfo.IsNewFilter = false;
            if (entity.DefaultSecurityFilter == null)
            {
                securityFilterInfo.IsNewFilter = true;
                return securityFilterInfo;
            }

            var securityAttribute = entity.DefaultSecurityFilter.Attribute;
            if (securityAttribute == null)
            {
                securityFilterInfo.IsNewFilter = true;
                return securityFilterInfo;
            }

            // The count includes this entity itself, because its own DefaultSecurityFilter points
            // at the attribute. A filter shared by three entities gives 3, whereas
            // GetSecurityFilterRefCount subtracts one.
            int num = EvalRefCount(model, securityAttribute);
            if (num > 0)
                securityFilterInfo.RefCounterMessage = string.Format(SR.SecurityFilterEditor_RefCountFormat,
                    num);
            securityFilterInfo.FilterName = securityAttribute.Name ?? "";
            // A true value means the filter attribute is owned by another entity and reached
            // through a role path. Only the Existing* fields describe it then, and AttributeId
            // stays empty.
            bool flag = securityAttribute.Entity != entity;
            if (flag)
            {
                securityFilterInfo.ExistingAttributeId = GetPathIds(securityAttribute, entity.DefaultSecurityFilter.Path);
                securityFilterInfo.ExistingAttributeName = securityAttribute.Name;
            }

            // Reads back the shape that SaveSecurityFilter builds, FunctionName(attribute
            // reference, user value). The first argument that references a resolved attribute
            // supplies the compared attribute.
            if (securityAttribute.Expression != null &&
                securityAttribute.Expression.Node is FunctionNode functionNode)
            {
                securityFilterInfo.FunctionName = functionNode.FunctionName;
                var expression = functionNode.Arguments.FirstOrDefault(x =>
                    x.Node is AttributeReferenceNode { Attribute: { } });
                if (expression != null && !flag)
                {
                    var attribute = ((AttributeReferenceNode)expression.Node).Attribute;
                    // AttributeId uses the same "roleId/.../attributeId" form that
                    // SaveSecurityFilter expects in contract.AttributeId.
                    securityFilterInfo.AttributeId = GetPathIds(attribute, expression.Path);
                    securityFilterInfo.AttributeName = expression.Name;
                }

                securityFilterInfo.UserContextKey = ExpressionHelper.GetUserContextKey(functionNode);
            }

            return securityFilterInfo;
        }

        /// <summary>
        /// Returns how many other entities share this entity's filter attribute. The owner is
        /// subtracted out, so two entities sharing the filter give 1, and an entity without a
        /// filter gives 0.
        /// </summary>
        public int GetSecurityFilterRefCount(string id, Guid entityId)
        {
            if (entityId == Guid.Empty)
                throw new ArgumentException(nameof(entityId));

            var model = _modelDraftStorage.GetSemanticModel(id, _session);
            var entity = FindEntity(model, entityId);
            var num = 0;
            var attribute = entity.DefaultSecurityFilter?.Attribute;
            if (attribute != null)
                num = EvalRefCount(model, attribute) - 1;
            return num;
        }

        /// <summary>
        /// Returns false when the entity has no filter. A filter reference whose attribute is null
        /// is cleared and reported as removed.
        /// </summary>
        public bool RemoveSecurityFilter(string id, Guid entityId, bool removeAll)
        {
            if (entityId == Guid.Empty)
                throw new ArgumentNullException(nameof(entityId));

            var model = _modelDraftStorage.GetSemanticModel(id, _session);
            var entity = FindEntity(model, entityId);
            if (entity.DefaultSecurityFilter == null)
            {
                return false;
            }

            var securityAttribute = entity.DefaultSecurityFilter.Attribute;
            if (securityAttribute == null)
            {
                entity.DefaultSecurityFilter = null;
                return true;
            }

            // Without removeAll, only this entity's reference is dropped, and the shared attribute
            // and its other users stay as they are.
            entity.DefaultSecurityFilter = null;
            if (!removeAll)
                return true;
            // Clears the filter on every other entity that still points at the same attribute.
            // This entity was cleared just before and no longer matches.
            foreach (var entity1 in GetReferencedEntities(model, securityAttribute))
                entity1.DefaultSecurityFilter = null;
            // The attribute is deleted only when this entity owns it. An attribute owned by
            // another entity stays in that entity's fields.
            if (securityAttribute.Entity == entity)
                entity.Fields.Remove(securityAttribute);
            _modelDraftStorage.SetModelChanged(id, _session);
            return true;
        }

        /// <summary>
        /// Returns false when nothing would change and true after the model is updated and marked
        /// changed. Validation of the entity id, the attribute path and the filter name happens
        /// before the draft is loaded.
        /// </summary>
        public bool SaveSecurityFilter(string id, Guid entityId, SaveSecurityFilterContract contract)
        {
            if (entityId == Guid.Empty)
                throw new ArgumentNullException(nameof(entityId));
            if (string.IsNullOrEmpty(contract.AttributeId))
                throw new ArgumentNullException("attributeId");
            if (string.IsNullOrEmpty(contract.FilterName))
                throw new ArgumentNullException("filterName");

            var model = _modelDraftStorage.GetSemanticModel(id, _session);
            var entity = FindEntity(model, entityId);
            // contract.AttributeId is a slash-separated path, with role ids followed by the
            // attribute id. FindAttribute splits it into the attribute and the role path.
            var tuple = FindAttribute(model, contract.AttributeId);
            var attribute1 = tuple.attribute;
            var strArray = tuple.path;
            // If any entity already uses the chosen attribute as its filter, the call is treated
            // as reusing that existing filter rather than building a new expression.
            var flag1 = EvalRefCount(model, attribute1) > 0;
            if (flag1)
            {
                // Choosing the filter the entity already has is a no-op.
                if (entity.DefaultSecurityFilter != null && entity.DefaultSecurityFilter.Attribute == attribute1)
                    return false;
                var attributeReference = new AttributeReference(attribute1);
                // Converts the role ids into role path items from this entity, so the reference
                // reaches the foreign attribute.
                var rolePathItems = SemanticModelDataSource.ResolveRolePath(entity, strArray, out var _);
                attributeReference.Path.AddRange(rolePathItems);
                entity.DefaultSecurityFilter = attributeReference;
            }
            else
            {
                // The new-expression route needs a user-context key, because the comparison value
                // comes from the current user.
                if (string.IsNullOrEmpty(contract.UserContextKey))
                    throw new ArgumentNullException("userContextKey");
                var name = "GetUserValue";
                // The In and NotIn functions compare against a set, so they use the multi-value
                // user function.
                if (contract.FunctionName == "In" || contract.FunctionName == "NotIn")
                    name = "GetUserValues";
                var expression3 = ExpressionHelper.NewFunction(name,
                    new[] { ExpressionHelper.NewLiteral(contract.UserContextKey) });
                try
                {
                    // Converts the string user value to the attribute's semantic type. When no
                    // conversion exists, the InvalidCastException is rethrown with the attribute
                    // name and data type.
                    expression3 = ExpressionHelper.CastStringToSemanticType(expression3, attribute1.DataType);
                }
                catch (InvalidCastException ex)
                {
                    throw new InvalidOperationException(
                        $"Can not use attribute {attribute1.Name} with '{attribute1.DataType}' data type in security filter.",
                        ex);
                }

                var expression1 = SemanticModelDataSource.CreateAttributeReferenceExpression(entity, attribute1, strArray);
                var expression2 =
                    ExpressionHelper.NewFunction(contract.FunctionName, new[] { expression1, expression3 });
                // Reuses the filter attribute only when this entity owns it. When the current
                // filter is a shared one owned by another entity, a fresh attribute is created,
                // and the shared one is left untouched.
                var securityAttribute = entity.DefaultSecurityFilter != null
                    ? entity.DefaultSecurityFilter.Attribute
                    : null;
                var flag2 = securityAttribute == null || securityAttribute.Entity != entity;
                if (flag2)
                {
                    securityAttribute = new Attribute
                    {
                        IsFilter = true,
                        DataType = DataType.Boolean,
                        Hidden = true,
                        Nullable = true
                    };
                }
                else
                {
                    var attributeId = GetAttributeId(securityAttribute.Expression);
                    // Detects an unchanged save by comparing the name, the compared attribute's
                    // path and the formatted expression. A match returns false without marking the
                    // draft changed.
                    if (securityAttribute.Expression != null && securityAttribute.Name == contract.FilterName &&
                        contract.AttributeId == attributeId && expression2.Format() == securityAttribute.Expression.Format())
                        return false;
                }

                securityAttribute.Name = contract.FilterName;
                securityAttribute.Expression = expression2;
                // Only a newly created attribute is added to Fields, so an existing one is never
                // added twice.
                if (flag2)
                    entity.Fields.Add(securityAttribute);
                entity.DefaultSecurityFilter = new AttributeReference(securityAttribute);
            }

            // UpdateModel runs before the draft is flagged as changed.
            UpdateModel(model);
            _modelDraftStorage.SetModelChanged(id, _session);
            return true;
        }

        /// <summary>
        /// Builds the tree of attributes that can be compared in a new filter. Because &amp;&amp;
        /// binds tighter than ||, an attribute qualifies when it is of Table or Record type and is
        /// either Boolean or calculated. Navigation follows only to-one composition or aggregation
        /// roles, where To.Max is 1.
        /// </summary>
        public EntityTreeContract GetSecurityFilterAttributesTree(string id, Guid entityId, string path)
        {
            var semanticModel = _modelDraftStorage.GetSemanticModel(id, _session);
            return new EntityTreeBuilder(semanticModel)
            {
                AttributeFilter = x => x.AttributeType == AttributeType.Table && (x.DataType == DataType.Boolean || x.IsCalculateField) || x.AttributeType == AttributeType.Record && (x.DataType == DataType.Boolean || x.IsCalculateField),
                RoleFilter = x => (x.RoleType == RoleType.Composition || x.RoleType == RoleType.Aggregation) && x.To.Max == 1
            }.CreateTree(entityId, path);
        }

        /// <summary>
        /// Builds the tree of attributes already marked IsFilter, of Table or Record type and
        /// reachable through the same to-one roles. Its picks feed the reuse route of
        /// SaveSecurityFilter.
        /// </summary>
        public EntityTreeContract GetSecurityFilterExistingFilterTree(string id, Guid entityId, string path)
        {
            var semanticModel = _modelDraftStorage.GetSemanticModel(id, _session);
            return new EntityTreeBuilder(semanticModel)
            {
                AttributeFilter = x =>
                {
                    if (!x.IsFilter)
                        return false;
                    return x.AttributeType == AttributeType.Table || x.AttributeType == AttributeType.Record;
                },
                RoleFilter = x => (x.RoleType == RoleType.Composition || x.RoleType == RoleType.Aggregation) && x.To.Max == 1
            }.CreateTree(entityId, path);
        }

        /// <summary>
        /// The mode becomes WithRefs only when more than one entity shares the attribute. The name
        /// list includes this entity. If entities A and B share the filter, the result is WithRefs
        /// with names A and B, and one user gives NoRefs with one name.
        /// </summary>
        public SharedSecurityFilterInfo GetSharedSecurityFilterInfo(string id, Guid entityId)
        {
            var model = _modelDraftStorage.GetSemanticModel(id, _session);
            var entity = FindEntity(model, entityId);
            var securityFilterMode = SharedSecurityFilterMode.NoRefs;
            var strArray = new string[0];
            var attribute = entity.DefaultSecurityFilter?.Attribute;
            if (attribute != null)
            {
                var array = GetReferencedEntities(model, attribute).ToArray();
                if (array.Count() > 1)
                    securityFilterMode = SharedSecurityFilterMode.WithRefs;
                strArray = array.Select(x => x.Name).ToArray();
            }

            return new SharedSecurityFilterInfo
            {
                Mode = securityFilterMode,
                ReferencedEntityNames = strArray
            };
        }

        /// <summary>
        /// Returns null when the entity has no filter. An entity's own filter is shown as its name
        /// plus the formatted expression, while a foreign filter shows only its name and the owning
        /// entity.
        /// </summary>
        public SecurityFilterDisplayInfo GetSecurityFilterDisplayInfo(string id, Guid entityId)
        {
            var model = _modelDraftStorage.GetSemanticModel(id, _session);
            var entity = FindEntity(model, entityId);
            var attribute = entity.DefaultSecurityFilter?.Attribute;
            if (attribute == null)
                return null;

            if (attribute.Entity == entity)
            {
                return new SecurityFilterDisplayInfo
                {
                    IsForeignSecurityFilter = false,
                    SourceEntityId = entityId,
                    SourceEntityName = entity.Name,
                    SourceSecurityFilterId = attribute.Id,
                    SourceSecurityFilterDisplayText = attribute.Name + ": " + attribute.Expression.Format()
                };
            }

            return new SecurityFilterDisplayInfo
            {
                IsForeignSecurityFilter = true,
                SourceEntityId = attribute.Entity.Id,
                SourceEntityName = attribute.Entity.Name,
                SourceSecurityFilterId = attribute.Id,
                SourceSecurityFilterDisplayText = attribute.Name
            };
        }

        /// <summary>
        /// Throws InvalidOperationException rather than returning null, so callers can dereference
        /// the result directly.
        /// </summary>
        private static Entity FindEntity(SemanticModel model, Guid id)
        {
            var entity = model.FindItem<Entity>(id);
            if (entity == null)
                throw new InvalidOperationException(string.Format("Unable to find entity by id '{0}'", id));
            return entity;
        }

        /// <summary>
        /// Splits "r1/r2/a" into the path ["r1","r2"] and the attribute id "a". A single segment
        /// gives an empty path. new Guid throws FormatException when the last segment is not a
        /// GUID.
        /// </summary>
        private static (Attribute attribute, string[] path) FindAttribute(SemanticModel model, string path)
        {
            var strArray = new string[0];
            var paths = path.Split('/');
            var id = paths[paths.Length - 1];
            if (paths.Length > 1)
                strArray = paths.Take(paths.Length - 1).ToArray();
            var attribute = model.FindItem<Attribute>(new Guid(id));
            if (attribute == null)
                throw new InvalidOperationException(string.Format("Unable to find attribute by id '{0}'", path));
            return (attribute, strArray);
        }

        /// <summary>
        /// Counts the entities whose default filter refers to the attribute, including the
        /// attribute's owner when the owner uses it as its filter.
        /// </summary>
        private static int EvalRefCount(SemanticModel model, Attribute attribute)
        {
            return model.Entities.Count(x =>
                x.DefaultSecurityFilter != null && x.DefaultSecurityFilter.Attribute == attribute);
        }

        /// <summary>
        /// Returns null when the expression is not a function call or has no argument that
        /// references a resolved attribute. Otherwise the result uses the same path-id form as
        /// contract.AttributeId.
        /// </summary>
        private static string GetAttributeId(Expression filter)
        {
            var attributeReference = FindAttributeReference(filter);
            if (attributeReference == null)
                return null;
            var attribute = ((AttributeReferenceNode)attributeReference.Node).Attribute;
            return GetPathIds(attribute, attributeReference.Path);
        }

        private static Expression FindAttributeReference(Expression filter)
        {
            return filter.Node is FunctionNode function ? FindAttributeReference(function) : null;
        }

        private static Expression FindAttributeReference(FunctionNode function)
        {
            return function.Arguments.FirstOrDefault(x =>
                x.Node is AttributeReferenceNode { Attribute: { } });
        }

        /// <summary>
        /// For roles R1 and R2 and attribute A, the result is "R1/R2/A". A null or empty path
        /// yields just "A", because concatenating null with a string in C# drops the null.
        /// </summary>
        private static string GetPathIds(Attribute attribute, IEnumerable<RolePathItem> path)
        {
            var str = path?.Select(x => x.RoleId.ToString()).ToArray() is { } array
                ? string.Join("/", array)
                : null;
            if (!string.IsNullOrEmpty(str))
                str += "/";
            return str + attribute.Id.ToString();
        }

        /// <summary>
        /// The query is lazy and is re-evaluated over model.Entities each time it is enumerated.
        /// </summary>
        private static IEnumerable<Entity> GetReferencedEntities(SemanticModel model, Attribute filter)
        {
            return model.Entities.Where(x => x.DefaultSecurityFilter != null && x.DefaultSecurityFilter.Attribute == filter);
        }

        /// <summary>
        /// Maps each user-context key to all of its values, and returns an empty dictionary when
        /// the context has no keys.
        /// </summary>
        public IDictionary<string, string[]> GetUserContextProperties()
        {
            var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
            var userContextDictionary = userContextProvider.GetUserContext();
            if (!userContextDictionary.Keys.Any())
                return new Dictionary<string, string[]>();
            return userContextDictionary.Keys.ToDictionary(k => k, k => userContextDictionary.GetValues(k));
        }

        /// <summary>
        /// GetSecurityFilterInfo uses the first key returned here as its default user-context key.
        /// </summary>
        public string[] GetUserContextKeys()
        {
            var userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
            return userContextProvider.GetUserContext().Keys;
        }

        #region constructor, properties

        /// <summary>
        /// The service provider, draft storage and editor provider are required. The session is
        /// stored without a null check.
        /// </summary>
        internal ModelEditorApi(
            IServiceProvider serviceProvider,
            IModelDraftStorage modelDraftStorage,
            IModelEditorServiceProvider modelEditorServiceProvider, IStorageSession session)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            _modelDraftStorage = modelDraftStorage ?? throw new ArgumentNullException(nameof(modelDraftStorage));
            _modelEditorServiceProvider = modelEditorServiceProvider ??
                                          throw new ArgumentNullException(nameof(modelEditorServiceProvider));
            _session = session;
        }

        public static JsonSerializerSettings JsonSettings => JsonSerializerSettings;

        #endregion


        #region from BaseApi

        [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "BaseApi.cs")]
        protected void SetStatusCode(int statusCode)
        {
        }

        [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "BaseApi.cs")]
        protected void SetStatusCode(HttpStatusCode statusCode)
        {
        }

        #endregion

        #region Validate

        /// <summary>
        /// Serializes the draft and validates it with the current user context. The status is Error
        /// if any errors exist, otherwise Warning if any warnings exist, otherwise Success. All
        /// messages are returned in both cases.
        /// </summary>
        public ValidationResult ValidateDraft(string id)
        {
            var session = _session;
            var model = _modelDraftStorage.GetSemanticModel(id, session);
            var data = model.Serialize();
            var userContext = GetUserContext();

            var serverValidationResult = GrapeCity.Enterprise.Server.Semantic.Validation.ValidateImpl.ValidateModel(data, userContext);
            var status = GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts.ValidationStatus.Success;
            if (serverValidationResult.Errors.Count > 0) status = GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts.ValidationStatus.Error;
            else if (serverValidationResult.Warnings.Count > 0) status = GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts.ValidationStatus.Warning;
            return new ValidationResult()
            {
                Messages = serverValidationResult.ToMessages().ToArray(),
                Status = status
            };

        }
        #endregion
    }

}
