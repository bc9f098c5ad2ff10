/*
 * Serves HTTP endpoints under api/models/{id}/draft for editing a semantic model draft. It covers
 * validating, saving, discarding and publishing the draft, and reading or changing its entities,
 * attributes, relations, properties and security filters. Each action takes the model id from the
 * route and forwards it, with any other route, query or body values, to the injected
 * IModelEditorApi. It then either serializes the api's result as JSON or answers 204 with no body.
 * The controller keeps no draft state of its own, so any ordering rules between calls belong to
 * IModelEditorApi. Publishing alone does extra work: it builds an audit record and hands it to the
 * audit log service on a background task.
 */
using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset.Controllers
{
    /// <summary>
    /// Every action route is relative to this prefix, so {id} binds to each action's id parameter.
    /// A route starting with a slash, as on GetUserContextProperties, replaces the prefix instead
    /// of extending it.
    /// </summary>
    [Route("api/models/{id}/draft")]
    public class ModelEditorController : NoCacheControllerBase<ModelEditorController>
    {
        /// <summary>
        /// The single backend for every action. The controller does no argument checking of its
        /// own, so validation and failures come from calls on this api.
        /// </summary>
        private readonly IModelEditorApi _modelEditorApi;
        /// <summary>
        /// Responses are serialized with the settings exposed by ModelEditorApi, so JSON shape
        /// matches that api's own serialization. GetAvailableCardinalities is the one action that
        /// does not pass them.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSetting = ModelEditorApi.JsonSettings;

        /// <summary>
        /// Configuration and the loopback client go straight to the base class; this constructor
        /// keeps only the api.
        /// </summary>
        public ModelEditorController(IModelEditorApi modelEditorApi, Microsoft.Extensions.Configuration.IConfiguration configuration, IHttpLoopback2 httpLoopback2) : base(configuration, httpLoopback2)
        {
            _modelEditorApi = modelEditorApi;
        }

        [Route("validate")]
        [HttpPost]
        [ProducesResponseType(typeof(ValidationResult), 200)]
        public IActionResult ValidateDraft(string id)
        {
            // Whatever ValidationResult comes back is written as a 200 body, so a draft with
            // findings still answers 200. Only an exception from the api changes the status.
            var result = _modelEditorApi.ValidateDraft(id);
            return Json(result, _jsonSetting);
        }

        [Route("save")]
        [HttpPost]
        public IActionResult SaveDraft(string id)
        {
            // Command actions like this answer 204 as soon as the api call returns. An exception
            // from the api is not caught here and reaches the framework's error handling.
            _modelEditorApi.SaveDraft(id);
            return StatusCode(204);
        }

        [Route("discard")]
        [HttpPost]
        public IActionResult DiscardDraft(string id)
        {
            // Passes false as the second argument. The discardonlymemory endpoint below is
            // identical except that it passes true.
            _modelEditorApi.DiscardDraft(id, false);
            return StatusCode(204);
        }

        [Route("discardonlymemory")]
        [HttpPost]
        public IActionResult DiscardDraftOnlyMemory(string id)
        {
            _modelEditorApi.DiscardDraft(id, true);
            return StatusCode(204);
        }

        [Route("publish")]
        [HttpPost]
        public IActionResult PublishDraft(string id, [FromQuery] string comment, [FromServices] IAuditLogService auditLogService
          , [FromServices] IStorageSession documentSession, [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            // Publishing runs before and outside the try block, so a publish failure propagates
            // and no audit record is attempted. Everything after this call is best effort and
            // cannot change the outcome of the request.
            _modelEditorApi.PublishDraft(id, comment);
            // Any exception while gathering audit data is swallowed by the empty catch, and the
            // request still answers 204. For example, a null returned by documentSession.Get or a
            // missing correlation context would be swallowed this way.
            try
            {
                // The document is read after the publish call, so the version written to the log
                // is whatever the storage session reports at that moment.
                var documentobject = documentSession.Get<Document>(id);
                var correlationID = correlationContextAccessor.CorrelationContext.CorrelationId;
                // The connection's local address is taken here and stored as ServerIP below.
                // ClientIP comes from the RemoteIpAddress request header instead.
                var clientIpAddress = HttpContext.Connection.LocalIpAddress.ToString();
                var userInfo = HttpContext.User;
                Microsoft.Extensions.Primitives.StringValues sipAddress, requestDevice, requestSource;
                // TryGetValue leaves a missing header as an empty StringValues, so absent headers
                // give empty fields in the record rather than an error.
                Request.Headers.TryGetValue("RemoteIpAddress", out sipAddress);
                Request.Headers.TryGetValue("RequestDevice", out requestDevice);
                Request.Headers.TryGetValue("RequestSource", out requestSource);
                // ActionType is always "Update" for publishing. Description falls back to fixed
                // text when comment is null or empty: publishing with ?comment= or with no comment
                // logs "Document updated successfully", while ?comment=fix totals logs "fix
                // totals".
                var requestInfo = new RequestInfo()
                {
                    RequestID = correlationID,
                    ActionType = "Update",
                    RequestDevice = requestDevice,
                    RequestSource = requestSource,
                    DocumentId = documentobject.Id,
                    DocumentName = documentobject.Value.Title,
                    DocumentType = documentobject.Value.DocumentType,
                    DocumentVersion = documentobject.Version.ToString(),
                    ClientIP = sipAddress,
                    ServerIP = clientIpAddress,
                    Description = string.IsNullOrEmpty(comment) ? "Document updated successfully" : comment

                };

                // The log call runs on a thread-pool task that is not awaited, so the 204 is sent
                // without waiting for it. An exception thrown inside that task stays on the task
                // and is not seen by the catch below. Every value was read into locals and
                // requestInfo beforehand, so the task never goes back to HttpContext or the
                // request headers after the request has finished.
                Task.Run(() => { auditLogService.AddRequestLog(requestInfo, userInfo); });
            }
            catch
            {
                
            }

            // Sent whether or not the audit record was built.
            return StatusCode(204);
        }

        [Route("reference")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<string>), 200)]
        public IActionResult GetReferenceReport(string id)
        {
            // The result is serialized as a JSON array of strings; an empty sequence produces an
            // empty array.
            var result = _modelEditorApi.GetReferencedReportDocumentNames(id);
            return Json(result, _jsonSetting);
        }

        [Route("entities")]
        [HttpPost]
        [ProducesResponseType(typeof(CreateResponse), 200)]
        public IActionResult AddEntity(string id, [FromBody] NewEntityContract newEntity)
        {
            // Creation actions answer 200 with the api's CreateResponse in the body rather than
            // 201, so clients read the outcome from the body.
            var result = _modelEditorApi.AddEntity(id, newEntity);
            return Json(result, _jsonSetting);
        }


        [Route("entities/{entityId}")]
        [HttpGet]
        [ProducesResponseType(typeof(EntityContract), 200)]
        public IActionResult GetEntity(string id, Guid entityId)
        {
            // The entity is looked up inside the draft named by id. Both values are passed through
            // unchanged, so any not-found handling is the api's.
            var result = _modelEditorApi.GetEntity(id, entityId);
            return Json(result, this._jsonSetting);
        }


        [Route("entities/{entityId}")]
        [HttpPut]
        public IActionResult UpdateEntity(string id, Guid entityId, [FromBody] UpdateEntityContract newEntity)
        {
            // The updated entity is not echoed back. A client that needs the stored result calls
            // GetEntity afterwards.
            _modelEditorApi.UpdateEntity(id, entityId, newEntity);
            return StatusCode(204);
        }

        [Route("entities/{entityId}")]
        [HttpDelete]
        public IActionResult DeleteEntity(string id, Guid entityId)
        {
            // Deletion answers 204 with no body. What happens to attributes or relations that
            // depend on the entity is left to the api.
            _modelEditorApi.DeleteEntity(id, entityId);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/attributes")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<AttributeContract>), 200)]
        public IActionResult GetAttributes(string id, Guid entityId)
        {
            // Returns every attribute of the entity as a JSON array. Single attributes are read
            // through the route below that adds attributeId.
            var result = _modelEditorApi.GetAttributes(id, entityId);
            return Json(result, this._jsonSetting);
        }


        [Route("entities/{entityId}/attributes/{attributeId}")]
        [HttpGet]
        [ProducesResponseType(typeof(AttributeContract), 200)]
        public IActionResult GetAttribute(string id, Guid entityId, Guid attributeId)
        {
            var result = _modelEditorApi.GetAttribute(id, entityId, attributeId);
            return Json(result, this._jsonSetting);
        }



        [Route("entities/{entityId}/attributes")]
        [HttpPost]
        [ProducesResponseType(typeof(CreateResponse), 200)]
        public IActionResult AddAttribute(string id, Guid entityId, [FromBody] NewAttributeContract newAttribute)
        {
            // Follows the same pattern as AddEntity: a CreateResponse in a 200 body, scoped to the
            // entity given in the route.
            var result = _modelEditorApi.AddAttribute(id, entityId, newAttribute);
            return Json(result, this._jsonSetting);
        }


        [Route("entities/{entityId}/attributes/{attributeId}")]
        [HttpPut]
        public IActionResult UpdateAttribute(string id, Guid entityId, Guid attributeId, [FromBody] UpdateAttributeContract newAttribute)
        {
            // Both entityId and attributeId come from the route, and the body carries only the new
            // values.
            _modelEditorApi.UpdateAttribute(id, entityId, attributeId, newAttribute);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/attributes/{attributeId}")]
        [HttpDelete]
        public IActionResult DeleteAttribute(string id, Guid entityId, Guid attributeId)
        {
            _modelEditorApi.DeleteAttribute(id, entityId, attributeId);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/attributes/{attributeId}/regenerate")]
        [HttpPost]
        [ProducesResponseType(typeof(IEnumerable<AttributeContract>), 200)]
        public IActionResult RegenerateVariations(string id, Guid entityId, Guid attributeId)
        {
            // Unlike the other attribute writes, regeneration returns a body: the attribute
            // contracts the api reports after rebuilding the variations.
            var result = _modelEditorApi.RegenerateVariations(id, entityId, attributeId);
            return Json(result, _jsonSetting);
        }

        [Route("entities/{entityId}/relations")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<RelationContract>), 200)]
        public IActionResult GetRelations(string id, Guid entityId)
        {
            // Lists the relations owned by the entity. Single relations are read through the
            // relationId route below.
            var result = _modelEditorApi.GetRelations(id, entityId);
            return Json(result, this._jsonSetting);
        }

        [Route("entities/{entityId}/relations/{relationId}")]
        [HttpGet]
        [ProducesResponseType(typeof(RelationContract), 200)]
        public IActionResult GetRelation(string id, Guid entityId, Guid relationId)
        {
            var result = _modelEditorApi.GetRelation(id, entityId, relationId);
            return Json(result, this._jsonSetting);
        }

        [Route("entities/{entityId}/relations")]
        [HttpPost]
        [ProducesResponseType(typeof(CreateResponse), 200)]
        public IActionResult CreateRelation(string id, Guid entityId, [FromBody] NewRelationContract newRelation)
        {
            // Answers with a CreateResponse body, like the other creation actions.
            var result = _modelEditorApi.CreateRelation(id, entityId, newRelation);
            return this.Json(result, this._jsonSetting);
        }

        [Route("entities/{entityId}/relations/{relationId}")]
        [HttpPut]
        public IActionResult UpdateRelation(string id, Guid entityId, Guid relationId, [FromBody] UpdateRelationContract relation)
        {
            // The relation is addressed through its owning entity, so both ids must belong to the
            // same draft.
            _modelEditorApi.UpdateRelation(id, entityId, relationId, relation);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/relations/{relationId}")]
        [HttpDelete]
        public IActionResult RemoveRelation(string id, Guid entityId, Guid relationId)
        {
            _modelEditorApi.RemoveRelation(id, entityId, relationId);
            return StatusCode(204);
        }

        [Route("properties")]
        [HttpGet]
        [ProducesResponseType(typeof(ModelProperties), 200)]
        public IActionResult GetProperties(string id)
        {
            // Reads and writes use the same ModelProperties type, so a client can GET the
            // properties, change fields and PUT the whole object back.
            var result = _modelEditorApi.GetProperties(id);
            return Json(result, _jsonSetting);
        }

        [Route("properties")]
        [HttpPut]
        public IActionResult UpdateProperties(string id, [FromBody] ModelProperties properties)
        {
            // The body replaces the properties through the api, and the answer is 204 with no
            // body.
            _modelEditorApi.UpdateProperties(id, properties);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/columns")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<GrapeCity.Enterprise.Server.Semantic.RestApi.Data.ColumnContract>), 200)]
        public IActionResult GetEntityColumns(string id, string entityId)
        {
            // Here entityId is bound as a string, not as the Guid used by the other entity routes,
            // and it is passed to the api unparsed.
            var columns = _modelEditorApi.GetEntityColumns(id, entityId);
            return Json(columns, _jsonSetting);
        }

        [Route("entities/{entityId}/relations/{relationId}/binding")]
        [HttpPut]
        public IActionResult SaveRoleBindingRelation(string id, Guid entityId, Guid relationId,
          [FromBody] CyravexSaveRoleBindingRelationContract contract)
        {
            // Binding and user-defined role relations are saved through separate routes and
            // contracts, and both answer 204.
            _modelEditorApi.SaveRoleBindingRelation(id, entityId, relationId, contract);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/relations/{relationId}/userdefined")]
        [HttpPut]
        public IActionResult SaveRoleRelations(string id, Guid entityId, Guid relationId,
          [FromBody] CyravexSaveRoleRelationsContract contract)
        {
            _modelEditorApi.SaveRoleRelations(id, entityId, relationId, contract);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/attributes/tree")]
        [HttpGet]
        [ProducesResponseType(typeof(EntityTreeContract), 200)]
        public IActionResult GetEntityAttributesTree(string id, Guid entityId, [FromQuery] string path, [FromQuery] AttributeTreeType type)
        {
            // Starts as null only so each case can assign it. Every path through the switch either
            // sets it or throws.
            EntityTreeContract tree = null;
            // The type comes from the query string, and each of the three handled values selects a
            // different api method with the same arguments. Any other value throws
            // NotImplementedException, which reaches the framework as an unhandled error.
            switch (type)
            {
                case AttributeTreeType.AttributeTree:
                    tree = _modelEditorApi.GetEntityAttributesTree(id, entityId, path);
                    break;
                case AttributeTreeType.SecurityFilterAttributeTree:
                    tree = _modelEditorApi.GetSecurityFilterAttributesTree(id, entityId, path);
                    break;
                case AttributeTreeType.SecurityFilterExistingFilterTree:
                    tree = _modelEditorApi.GetSecurityFilterExistingFilterTree(id, entityId, path);
                    break;
                default:
                    throw new NotImplementedException();
            }
            return Json(tree, _jsonSetting);
        }

        [Route("entities/{entityId}/attributes/related")]
        [HttpPost]
        [ProducesResponseType(typeof(IEnumerable<Guid>), 200)]
        public IActionResult AddEntityAttributeFromRelatedAttribute(string id, Guid entityId,
          [FromBody] CyravexAddAttributeFromRelatedAttributeContract contract)
        {
            // Adding from a related attribute can yield several new ids and returns them as an
            // array. The data-field variant below returns a single Guid.
            var added = _modelEditorApi.AddEntityAttributeFromRelated(id, entityId, contract);
            return Json(added, _jsonSetting);
        }

        [Route("entities/{entityId}/attributes/datafield")]
        [HttpPost]
        [ProducesResponseType(typeof(Guid), 200)]
        public IActionResult AddEntityAttributeFromDataField(string id, Guid entityId,
          [FromBody] CyravexAddAttributeFromDataFieldContract contract)
        {
            var added = _modelEditorApi.AddEntityAttributeFromDataField(id, entityId, contract);
            return Json(added, _jsonSetting);
        }

        [Route("entities/{entityId}/attributes/expression")]
        [HttpPut]
        public IActionResult SaveEntityAttributeFromSQLExpression(string id, Guid entityId,
          [FromBody] CyravexSaveAttributeFromSQLExpressionContract contract)
        {
            // The SQL expression attribute is saved with PUT and answers 204. The draft-only
            // checks below can run on the same expression first without changing the draft.
            _modelEditorApi.SaveEntityAttributeFromSQLExpression(id, entityId, contract);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/attributes/validation")]
        [HttpGet]
        public IActionResult VerifyAttributeExpression(string id, Guid entityId, [FromQuery] string expression)
        {
            // Verification answers only through its status: 204 when VerifyExpression returns, or
            // whatever the thrown exception produces. The expression arrives through the query
            // string, and the framework decodes it before binding.
            _modelEditorApi.VerifyExpression(id, entityId, expression);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/attributes/schema")]
        [HttpGet]
        [ProducesResponseType(typeof(ExpressionResultsetSchemaContract), 200)]
        public IActionResult GetAttributeExpressionSchema(string id, Guid entityId, [FromQuery] string expression)
        {
            // Schema, preview and verification all take the same expression query parameter, so a
            // client can run one expression through all three.
            var schema = _modelEditorApi.GetExpressionResultsetSchema(id, entityId, expression);
            return Json(schema, _jsonSetting);
        }

        [Route("entities/{entityId}/attributes/preview")]
        [HttpGet]
        [ProducesResponseType(typeof(ExpressionResultsetSchemaContract), 200)]
        public IActionResult GetAttributeExpressionPreview(string id, Guid entityId, [FromQuery] string expression)
        {
            // Preview data is serialized with the shared settings, like the schema above.
            var contract = _modelEditorApi.GetExpressionPreviewData(id, entityId, expression);
            return Json(contract, _jsonSetting);
        }

        /// <summary>
        /// The leading slash makes this route absolute, so it answers at api/models/usercontext
        /// with no model id in the URL.
        /// </summary>
        [Route("/api/models/usercontext")]
        [HttpGet]
        [ProducesResponseType(typeof(IDictionary<string, IEnumerable<string>>), 200)]
        public IActionResult GetUserContextProperties()
        {
            // The result is a dictionary, so it is written as a JSON object whose values are
            // string arrays.
            var userContext = _modelEditorApi.GetUserContextProperties();
            return Json(userContext, _jsonSetting);
        }

        [Route("sources")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<EntitySourceContract>), 200)]
        public IActionResult GetEntitySources(string id)
        {
            var sources = _modelEditorApi.GetEntitySources(id);
            return Json(sources, _jsonSetting);
        }

        /// <summary>
        /// Unlike usercontext above, this route keeps the prefix, so a model id appears in the URL
        /// even though the action neither takes it nor passes it on.
        /// </summary>
        [Route("usercontextkeys")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<string>), 200)]
        public IActionResult GetUserContextKeys()
        {
            var userContextKeys = _modelEditorApi.GetUserContextKeys();
            return Json(userContextKeys, _jsonSetting);
        }

        [Route("entities/{entityId}/securityfilter")]
        [HttpGet]
        [ProducesResponseType(typeof(SecurityFilterInfo), 200)]
        public IActionResult GetSecurityFilterInfo(string id, Guid entityId)
        {
            var info = _modelEditorApi.GetSecurityFilterInfo(id, entityId);
            return Json(info, _jsonSetting);
        }

        [Route("entities/{entityId}/securityfilter/refcount")]
        [HttpGet]
        [ProducesResponseType(typeof(int), 200)]
        public IActionResult GetSecurityFilterRefCount(string id, Guid entityId)
        {
            // The count is written as a bare JSON number.
            var refCount = _modelEditorApi.GetSecurityFilterRefCount(id, entityId);
            return Json(refCount, _jsonSetting);
        }

        [Route("entities/{entityId}/securityfilter")]
        [HttpDelete]
        public IActionResult RemoveSecurityFilter(string id, Guid entityId, [FromQuery] bool removeAll)
        {
            // The api's return value is discarded, and the response is 204 whatever it holds.
            // removeAll comes from the query string and is false when omitted.
            var removed = _modelEditorApi.RemoveSecurityFilter(id, entityId, removeAll);
            return StatusCode(204);
        }

        [Route("entities/{entityId}/securityfilter")]
        [HttpPut]
        public IActionResult SaveSecurityFilter(string id, Guid entityId, [FromBody] SaveSecurityFilterContract contract)
        {
            // As with removal, the api's result is not sent back; the response is always 204 once
            // the call returns.
            var saved = _modelEditorApi.SaveSecurityFilter(id, entityId, contract);
            return StatusCode(204);
        }

        [Route("procedures/{binding}/parameters/{parameterName}/values")]
        [HttpGet]
        [ProducesResponseType(typeof(EntityTreeContract), 200)]
        public IActionResult GetDatabaseValueForProcedureParameter(string id, string binding, string parameterName,
          [FromQuery] string path)
        {
            // binding and parameterName are taken from route segments as plain strings, and path
            // comes from the query.
            var tree = _modelEditorApi.GetDatabaseValueForProcedureParameter(id, binding, parameterName, path);
            return Json(tree, _jsonSetting);
        }

        [Route("attributes/{attributeId}/dbvalues")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<ParameterValueContract>), 200)]
        public IActionResult GetValuesForAttributeReference(string id, Guid attributeId)
        {
            var values = _modelEditorApi.GetValuesForAttributeReference(id, attributeId);
            return Json(values, _jsonSetting);
        }

        [Route("entities/{entityId}/attributes/list")]
        [HttpGet]
        [ProducesResponseType(typeof(AttributeListContract), 200)]
        public IActionResult GetAttributeList(string id, Guid entityId, [FromQuery] bool? canDelete, [FromQuery] bool? aggregatesOnly)
        {
            // Both flags are nullable, so an omitted query value reaches the api as null rather
            // than false, and the api can tell an unset flag from an explicit false.
            var list = _modelEditorApi.GetAttributeList(id, entityId, canDelete, aggregatesOnly);
            return Json(list, _jsonSetting);
        }

        [Route("entities/{entityId}/securityfilter/shareinfo")]
        [HttpGet]
        [ProducesResponseType(typeof(SharedSecurityFilterInfo), 200)]
        public IActionResult GetSharedSecurityFilterInfo(string id, Guid entityId)
        {
            // Sharing details and display details for the same filter are read through separate
            // routes under securityfilter.
            var info = _modelEditorApi.GetSharedSecurityFilterInfo(id, entityId);
            return Json(info, _jsonSetting);
        }

        [Route("entities/{entityId}/securityfilter/display")]
        [HttpGet]
        [ProducesResponseType(typeof(SecurityFilterDisplayInfo), 200)]
        public IActionResult GetSecurityFilterDisplayInfo(string id, Guid entityId)
        {
            var info = _modelEditorApi.GetSecurityFilterDisplayInfo(id, entityId);
            return Json(info, _jsonSetting);
        }

        [Route("entities/relationships")]
        [HttpGet]
        [ProducesResponseType(typeof(EntityRelationshipContract), 200)]
        public IActionResult GetEntityRelationships(string id, [FromQuery] string path)
        {
            // path is an optional query value and is null when omitted.
            var info = _modelEditorApi.GetEntityRelationships(id, path);
            return Json(info, _jsonSetting);
        }

        [Route("entities/{entityId}/attributes/{attributeId}/formats")]
        [HttpGet]
        [ProducesResponseType(typeof(AttributeFormatsContract), 200)]
        public IActionResult GetAvailableAttributeFormats(string id, Guid entityId, Guid attributeId)
        {
            // Formats are looked up for one attribute addressed through its entity.
            // VerifyAttributeFormat below checks a single format by attributeId alone.
            var contract = _modelEditorApi.GetAvailableAttributeFormats(id, entityId, attributeId);
            return Json(contract, _jsonSetting);
        }

        [Route("entities/{entityId}/parameters")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<EntityProcedureUiParameter>), 200)]
        public IActionResult GetEntityProcedureUiParameters(string id, Guid entityId)
        {
            // Returns the procedure parameters the api exposes for the entity's UI as a JSON
            // array.
            var procedureUIParameters = _modelEditorApi.GetEntityProcedureUiParameters(id, entityId);
            return Json(procedureUIParameters, _jsonSetting);
        }

        [Route("entities/{entityId}/relationentities")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<RelationEntityDescription>), 200)]
        public IActionResult GetRelationEntityDescriptions(string id, Guid entityId)
        {
            // Descriptions of entities related to this one, written as a JSON array.
            var descriptions = _modelEditorApi.GetRelationEntityDescriptions(id, entityId);
            return Json(descriptions, _jsonSetting);
        }

        [Route("entities/validation")]
        [HttpPost]
        public IActionResult VerifyEntitySource(string id, [FromBody] NewEntityContract entityContract)
        {
            // The validation, schema and preview routes take the same unsaved NewEntityContract
            // that AddEntity accepts. A source can therefore be checked, inspected and previewed
            // before the entity is created.
            _modelEditorApi.VerifyEntitySource(id, entityContract);
            return StatusCode(204);
        }

        [Route("entities/schema")]
        [HttpPost]
        [ProducesResponseType(typeof(ExpressionResultsetSchemaContract), 200)]
        public IActionResult GetEntitySourceSchema(string id, [FromBody] NewEntityContract entityContract)
        {
            // Sent with POST so the whole contract travels in the body instead of the query
            // string.
            var contract = _modelEditorApi.GetEntitySourceResultsetSchema(id, entityContract);
            return Json(contract, _jsonSetting);
        }

        [Route("entities/preview")]
        [HttpPost]
        [ProducesResponseType(typeof(ExpressionResultsetSchemaContract), 200)]
        public IActionResult GetEntitySourcePreview(string id, [FromBody] NewEntityContract entityContract)
        {
            var contract = _modelEditorApi.GetEntitySourcePreviewData(id, entityContract);
            return Json(contract, _jsonSetting);
        }

        [Route("entities/{entityId}/relations/{relationId}/cardinalities")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<Cardinality>), 200)]
        public IActionResult GetAvailableCardinalities(string id, Guid entityId, Guid relationId)
        {
            var cardinalities = _modelEditorApi.GetAvailableCardinalities(id, entityId, relationId);
            // This response is serialized with the framework's default JSON settings instead of
            // _jsonSetting, so its naming and formatting follow the MVC defaults.
            return this.Json(cardinalities);
        }

        [Route("attributes/{attributeId}/verify/{format}")]
        [HttpGet]
        public IActionResult VerifyAttributeFormat(string id, Guid attributeId, string format)
        {
            // The format is a route segment. The response is 204 with no body when the call
            // returns, and any problem surfaces as an exception from the api.
            _modelEditorApi.VerifyAttributeFormat(id, attributeId, format);

            return StatusCode(204);
        }
    }
}
