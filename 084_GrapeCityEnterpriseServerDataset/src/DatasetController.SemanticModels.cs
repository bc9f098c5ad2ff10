/*
 * Serves HTTP endpoints that create, look up, list, download and upload semantic models kept as
 * documents in an IStorageSession. Create follows one path: a relational data source goes to a
 * data source view, then to a semantic model, then into a memory stream that
 * CreateSemanticModelDocumentAsync stores. It then adds references to any storage document named
 * in the connection string, applies the session changes and queues an audit record. Most read
 * endpoints first parse the id and confirm the document through GetSemanticModelAsync with the
 * CreateDataset operation. They then read either _modelDraftStorage or the stored attachment.
 * _titleCaseSettings is shared by the list, entities, content and title responses.
 */
using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.Enterprise.Server.Semantic.Extensibility;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using static Grapecity.Enterprise.Server.Dataset.SemanticViewModels;
using IUserContextProvider = GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing.IUserContextProvider;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {
        /// <summary>
        /// Semantic model answers keep their property names as declared (Title case), not camel case.
        /// </summary>
        private static readonly JsonSerializerSettings _titleCaseSettings = new JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver()
        };

        /// <summary>
        /// Builds and stores a new semantic model from a connection supplied in the request. The
        /// document is created before the reference loop because each DocumentReference needs
        /// wrapper.DocumentId. ApplyChangesAsync runs once, after every add, so the document and
        /// its references are committed together.
        /// </summary>
        [HttpPost("/api/semantic")]
        [Authorize(Roles = "create-semantic-model")]
        [ProducesResponseType(typeof(SemanticViewModels.ModelEx), 200)]
        public async Task<IActionResult> Create([FromBody] CreateSemanticModelRequestModel requestModel,
            [FromServices] IStorageSession session,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor, 
            [FromServices] IUserContextProvider userContextProvider)
        {
            string dsDocId;
            int dsDocVersionNumber;
            
            // commandTimeout stays null unless the text parses as an integer. For example, "30"
            // gives 30, while "abc", "" or null give null. The same value goes into view
            // generation and onto the finished model.
            int? commandTimeout = null;
            if (int.TryParse(requestModel.CommandTimeout, out int timeout))
            {
                commandTimeout = timeout;
            }

            var dataSource = new RelationalDataSource
            {
                Name = requestModel.Name,
                Provider = JsProviderToCsProvider(requestModel.Provider),
                ConnectionString = requestModel.ConnectionString
            };
            // The view is generated from the request's FindRelations flag and table list, so only
            // those tables shape the model.
            var dataSourceView = DataSourceViewManager.GenerateDataSourceView(
                    dataSource,
                    commandTimeout,
                    true,
                    requestModel.FindRelations,
                    requestModel.Tables);

            // The configuration callback adds a ManyToManyTableFinder to the generator before the
            // model is built.
            var semanticModel = SemanticModelManager.Generate(
                dataSourceView,
                x => { x.Add(new ManyToManyTableFinder()); }, null);
            semanticModel.SetCommandTimeout(commandTimeout);
            var def = new SemanticModelDefinition(semanticModel);
            // def.Save serializes the model into ms, and the helper receives both the definition
            // and that stream to store as the new document.
            using (var ms = new MemoryStream())
            {
	            def.Save(ms);
	            var wrapper = await CreateSemanticModelDocumentAsync(def, ms, requestModel.Name, session);
	            
	            // Each pass parses requestModel.ConnectionString rather than the data source's own
	            // settings, so every pass yields the same keys.
	            foreach (var dsWrap in semanticModel.DataSourceView.DataSources)
	            {
		            var builder = new DbConnectionStringBuilder();
		            // A connection string the builder can't parse is swallowed here. The builder
		            // stays empty, ContainsKey returns false and no reference is added.
		            try
		            {
			            builder.ConnectionString = requestModel.ConnectionString;
		            }
		            catch
		            {
			            // ignored
		            }

		            // A reference is added only when documentId is non-empty and documentVersion
		            // parses to a positive integer. For example,
		            // "documentId=abc;documentVersion=3" adds RefId abc with RefVersion 3 against
		            // version 1 of the new model. A version of "0" or "x" adds nothing.
		            if (builder.ContainsKey("documentId"))
		            {
			            var dsDocIdObj = builder["documentId"];
			            dsDocId = dsDocIdObj.ToString();
			            if (!string.IsNullOrEmpty(dsDocId) && builder.ContainsKey("documentVersion"))
			            {
				            var dsDocVersionObj = builder["documentVersion"];
				            var dsDocVersionStr = dsDocVersionObj.ToString();
				            if (int.TryParse(dsDocVersionStr, out dsDocVersionNumber) && dsDocVersionNumber > 0)
				            {
					            // The referenced document is fetched so that its type and title
					            // can be copied onto the reference record.
					            var ds = await session.FetchAsync<Document>(dsDocId);
					            await session.AddAsync(new DocumentReference()
					            {
						            DocumentId = wrapper.DocumentId,
						            RefId = dsDocId,
						            RefVersion = dsDocVersionNumber,
						            DocumentVersion = 1,
						            ResourceType = ds.Value.DocumentType,
						            ResourceName = ds.Value.Title
					            });
				            }
			            }
		            } 
		            // Resets the id so that no value carries into the next pass.
		            dsDocId = null;
	            }
	            
	            await session.ApplyChangesAsync();

				// The audit record combines the correlation id, the server's local IP and the
				// RemoteIpAddress, RequestDevice and RequestSource headers. A missing header
				// leaves the matching out value empty instead of failing.
				string requestID = correlationContextAccessor.CorrelationContext.CorrelationId;
	            string serverIP = this.HttpContext.Connection.LocalIpAddress.ToString();
	            var userInfo = this.HttpContext.User;
	            this.Request.Headers.TryGetValue("RemoteIpAddress", out var clientIP);
	            this.Request.Headers.TryGetValue("RequestDevice", out var requestDevice);
	            this.Request.Headers.TryGetValue("RequestSource", out var requestSource);
	            var requestInfo = new RequestInfo
	            {
		            RequestID = requestID,
		            ActionType = "Create",
		            RequestDevice = requestDevice,
		            RequestSource = requestSource,
		            DocumentId = wrapper.DocumentId,
		            DocumentName = wrapper.Document.Title,
		            DocumentType = wrapper.Document.DocumentType,
		            DocumentVersion = "1",
		            ClientIP = clientIP,
		            ServerIP = serverIP,
		            Description = "Document created successfully"
	            };
	            // The log call is started on a background task and not awaited. The response is
	            // returned without waiting for it, and its exceptions don't reach this request.
	            // userInfo is read beforehand so the task doesn't touch HttpContext.
	            Task.Run(() => {
			            auditLogService.AddRequestLog(requestInfo, userInfo);
		            }
	            );
	            // The response pairs the in-memory model with the stored document's id and title.
	            return new JsonResult(new SemanticViewModels.ModelEx(def.Model, wrapper.DocumentId, wrapper.Document.Title, _modelEditorApi));
            }
        }

        /// <summary>
        /// Reports whether another semantic model document already uses the given title. A null
        /// model or empty name answers false without querying. Both ".smdsc" and "smdsc" extensions
        /// are matched. When Id is given, that document is excluded so it doesn't clash with its
        /// own title. Titles compare case-insensitively through ToLower, so an existing "Sales"
        /// matches a request for "sales".
        /// </summary>
        [HttpPost("/api/semantic/nameexist")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<bool> NameExist([FromBody] ValidateNameModel model,
            [FromServices] IStorageSession session)
        {
            if (model == null || string.IsNullOrEmpty(model.Name))
            {
                return false;
            }

            var query = session.Query<Document>()
                .Where(d => d.Value.DocumentType == "smdsc" &&
                    (d.Value.FileExt == ".smdsc" || d.Value.FileExt == "smdsc"));
            if (!string.IsNullOrEmpty(model.Id))
                query = query.Where(d => d.Id != model.Id);
            query = query.Where(d => d.Value.Title.ToLower() == model.Name.ToLower());
            bool existing = await query.AsAsync(session).AnyAsync();

            return existing;
        }

        /// <summary>
        /// The stored document only proves the id exists and supplies the title; the model itself
        /// comes from draft storage. If draft storage has no model, the action returns null instead
        /// of an error result.
        /// </summary>
        [HttpGet("/api/semantic/{documentId}/info")]
        [ProducesResponseType(typeof(SemanticViewModels.ModelEx), 200)]
        public async Task<IActionResult> GetModelInfo(string documentId,
            [FromServices] IStorageSession session)
        {
            StorageDocumentId storageDocId;
            if (!StorageDocumentId.TryParse(documentId, out storageDocId))
            {
                return BadRequest("Bad document id.");
            }

            var docEnv = await session.GetSemanticModelAsync(SemanticModelOperation.CreateDataset, storageDocId);
            if (docEnv == null)
            {
                return BadRequest("Specific semantic data source document not found.");
            }
            var semanticModel = _modelDraftStorage.GetSemanticModel(documentId, session);
            if (semanticModel == null) return null;
            return new JsonResult(new SemanticViewModels.ModelEx(semanticModel, documentId, docEnv.Value.Title, _modelEditorApi));
        }

        /// <summary>
        /// Same steps and result as GetModelInfo: confirm the stored document, then return the
        /// draft model with the stored title.
        /// </summary>
        [HttpGet("/api/semantic/{documentId}/draft")]
        [ProducesResponseType(typeof(SemanticViewModels.ModelEx), 200)]
        public async Task<IActionResult> GetModelDraft(string documentId,
            [FromServices] IStorageSession session)
        {
            StorageDocumentId storageDocId;
            if (!StorageDocumentId.TryParse(documentId, out storageDocId))
            {
                return BadRequest("Bad document id.");
            }

            var docEnv = await session.GetSemanticModelAsync(SemanticModelOperation.CreateDataset, storageDocId);
            if (docEnv == null)
            {
                return BadRequest("Specific semantic data source document not found.");
            }
            var semanticModel = _modelDraftStorage.GetSemanticModel(documentId, session);
            if (semanticModel == null) return null;
            return new JsonResult(new SemanticViewModels.ModelEx(semanticModel, documentId, docEnv.Value.Title, _modelEditorApi));
        }

        /// <summary>
        /// Returns one entity of the draft model. The id isn't parsed or checked against storage
        /// first, and an unknown entityId throws EntityNotFoundException. For a stored-procedure
        /// table, the entity's parameters are brought in line with the procedure's current
        /// parameter info before the view model is built.
        /// </summary>
        [HttpGet("/api/semantic/{id}/draft/entities/{entityId}")]
        [ProducesResponseType(typeof(SemanticViewModels.EntityEx), 200)]
        public EntityEx GetEntity(string id, Guid entityId,
            [FromServices] IStorageSession session)
        {
            var model = _modelDraftStorage.GetSemanticModel(id, session);
            var entity = model.FindItem<GrapeCity.DataModel.SemanticModeling.Definition.Entity>(entityId);
            if (entity == null) throw new EntityNotFoundException(entityId.ToString(), typeof(GrapeCity.DataModel.SemanticModeling.Definition.Entity));
            var table = ((RelationalDataSourceView)(model.DataSourceView)).Tables.Find(entity.Binding.Name);
            if (table is StoredProcedureTable)
            {
                var parameterInfos = _modelEditorApi.GetProcedureParameterInfo(entity.Binding.Name, model.DataSourceView);
                bool hasDiff=false;
                var list = new List<EntityParameter>();
                foreach(var paramInfo in parameterInfos)
                {
                    // A parameter is kept only when both its name and its semantic type match.
                    // Otherwise a new one is made whose value is special "(null)". For example,
                    // with procedure parameters @a int and @b string and an entity holding only @a
                    // int, @a is kept and @b is created.
                    var rp = entity.Parameters.FirstOrDefault(p=>p.Name==paramInfo.Name);
                    if(rp==null || rp.Type!= paramInfo.DataType.ToSemanticType())
                    {
                        var rp1 = _modelEditorApi.CreateEntityParameter(model,paramInfo, new GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts.ParameterContract { 
                            Name = paramInfo.Name,
                            Value = new GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts.ValueContract{ IsSpecial = true ,StringValue="(null)"   }
                           
                        });
                        hasDiff=true;
                        list.Add(rp1);
                    }
                    else
                    {
                        list.Add(rp);
                    }
                }
                if(!hasDiff)
                {
                    // When every procedure parameter matched, a count difference still marks a
                    // change, such as an entity holding an extra parameter the procedure no longer
                    // has.
                    hasDiff = parameterInfos.Length != entity.Parameters.Count;
                }
                if(hasDiff)
                {
                    // Replacing the whole list leaves the parameters in the procedure's order.
                    entity.Parameters.Clear();
                    entity.Parameters.AddRange(list);
                }

              
            }
            return new SemanticViewModels.EntityEx(model, entity,(RelationalDataSourceView)(model.DataSourceView), _modelEditorApi);
        }

        /// <summary>
        /// Sends the stored attachment bytes as a download named after the document title with an
        /// .xml extension.
        /// </summary>
        [HttpGet]
        [Route("/api/semantic/{documentId}/file")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<IActionResult> Download(string documentId,[FromServices] IStorageSession session)
        {
            StorageDocumentId storageDocId;
            if (!StorageDocumentId.TryParse(documentId, out storageDocId))
            {
                return BadRequest("Bad document id.");
            }
            var docEnv = await session.GetSemanticModelAsync(SemanticModelOperation.CreateDataset, storageDocId);
            if (docEnv == null)
            {
                return BadRequest("Specific semantic data source document not found.");
            }

            // The attachment stream is copied into memory so its bytes can be handed to
            // FileContentResult as an array.
            using (var stream = await session.GetAttachmentContentByIdAsync<Document>(docEnv.AttachmentId))
            {
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    ms.Position = 0;
                    return new FileContentResult(ms.ToArray(), "application/octet-stream")
                    {
                        FileDownloadName = $"{docEnv.Value.Title}.xml"
                    };
                }
            }
        }

        /// <summary>
        /// Lists every semantic model document of type smdsc, with either extension form. Each
        /// attachment is opened and parsed in turn to read the model's own id and version.
        /// Effective operations are fetched per document, so the work grows with the number of
        /// stored models.
        /// </summary>
        [HttpGet]
        [Route("/api/semantic/models")]
        [ProducesResponseType(typeof(IEnumerable<ModelInfo>), 200)]
        public async Task<IActionResult> GetModelsList([FromServices] IStorageSession session)
        {
            var modelInfoList = new List<ModelInfo>();

            var  semanticDocEnvelopes = await session.Query<Document>()
                .Where(d => d.Value.DocumentType == "smdsc" && (d.Value.FileExt == "smdsc" || d.Value.FileExt == ".smdsc"))
                .AsAsync(session)
                .ToListAsync();
            foreach (var semanticDocEnvelope in semanticDocEnvelopes)
            {
                using (var stream = await session.GetAttachmentContentAsync(semanticDocEnvelope))
                {
                    var semanticModelDef = new SemanticModelDefinition(stream, true);
                    modelInfoList.Add(new ModelInfo
                    {
                        Id = semanticDocEnvelope.Id,
                        Title = semanticDocEnvelope.Value.Title,
                        Effective_ops = await session.GetEffectiveOperationsAsync(semanticDocEnvelope),
                        RevisionNo = semanticDocEnvelope.Version,
                        ModelId=semanticModelDef.Model.Id.ToString(),
                        ModelVersion=semanticModelDef.Model.Version
                    });
                }
            }

            return new JsonResult(modelInfoList, _titleCaseSettings);
        }

        /// <summary>
        /// 获取指定Model中的Entity
        /// </summary>
        [HttpGet]
        [Route("/api/semantic/{documentId}/entities")]
        [ProducesResponseType(typeof(IEnumerable<EntityInfo>), 200)]
        public async Task<IActionResult> GetModelEntitiesInfo(string documentId,
            [FromServices] IStorageSession session)
        {
            StorageDocumentId storageDocId;
            if (!StorageDocumentId.TryParse(documentId, out storageDocId))
            {
                return BadRequest("Bad document id.");
            }
            var docEnv = await session.GetSemanticModelAsync(SemanticModelOperation.CreateDataset, storageDocId);

            if (docEnv == null)
            {
                return BadRequest("Specific semantic data source document not found.");
            }
            // Entities come from the stored attachment, not from _modelDraftStorage, and include
            // hidden ones with their Hidden flag.
            using (var stream = await session.GetAttachmentContentAsync(docEnv))
            {
                var semanticModelDef = new SemanticModelDefinition(stream, true);
                var rtn = new List<EntityInfo>();
                foreach(var entity in semanticModelDef.Model.Entities)
                {
                    rtn.Add(new EntityInfo{Id=entity.Id.ToString(), Name=entity.Name, Hidden=entity.Hidden });
                }

                return new JsonResult(rtn, _titleCaseSettings);
            }
        }

        /// <summary>
        /// 获取SemanticModel文档的数据
        /// </summary>
        [HttpGet]
        [Route("/api/semantic/{documentId}/content")]
        [ProducesResponseType(typeof(SemanticViewModels.Model), 200)]
        public async Task<IActionResult> GetModelContent(string documentId,
            [FromServices] IStorageSession session)
        {
            StorageDocumentId storageDocId;
            if (!StorageDocumentId.TryParse(documentId, out storageDocId))
            {
                return BadRequest("Bad document id.");
            }
            var docEnv = await session.GetSemanticModelAsync(SemanticModelOperation.CreateDataset, storageDocId);
            if (docEnv == null)
            {
                return BadRequest("Specific semantic data source document not found.");
            }

            // Parses the stored attachment and returns it as the view model, not the draft copy.
            using (var stream = await session.GetAttachmentContentAsync(docEnv))
            {
                var sm = new SemanticModelDefinition(stream, true);
                var model = new SemanticViewModels.Model(sm, _modelEditorApi);

                return new JsonResult(model, _titleCaseSettings);
            }
        }

        /// <summary>
        /// 根据语义模型文档id获取语义模型文档首部信息。由于只通过关键字。文档内容无法检索，所以指定documentId时会获取该语义模型文档的title
        /// </summary>
        [HttpGet]
        [Route("/api/semantic/{documentId}/title")]
        [ProducesResponseType(typeof(string), 200)]
        public async Task<IActionResult> GetModelTitle(string documentId, 
            [FromServices] IStorageSession session)
        {
            StorageDocumentId storageDocId;
            if (!StorageDocumentId.TryParse(documentId, out storageDocId))
            {
                return BadRequest("Bad document id.");
            }

            // Only the document envelope is needed here; its title is returned without reading the
            // attachment.
            var semanticDocRevision = await session.GetSemanticModelAsync(SemanticModelOperation.CreateDataset, storageDocId);
            if (semanticDocRevision == null)
            {
                return BadRequest("Specific semantic data source document not found.");
            }
            return new JsonResult(semanticDocRevision.Value.Title, _titleCaseSettings);

        }
        
        /// <summary>
        /// Stores an uploaded semantic model file as a new document. A missing or empty file
        /// returns plain text instead of an error status.
        /// </summary>
        [HttpPost]
        [Route("/api/semantic/upload")]
        [Authorize(Roles = "create-semantic-model")]
        public async Task<IActionResult> Upload(IFormFile file,[FromServices] IStorageSession session)
        {
            if (file == null || file.Length == 0)
                return Content("file not selected");
        
            using (var model=file.OpenReadStream())
            using (var ms=new MemoryStream())
            {
                // The upload is buffered into memory, and Position is reset so the definition
                // parser reads from the first byte.
                await model.CopyToAsync(ms);
                ms.Position = 0;
                    
                var semanticModelDef = new SemanticModelDefinition(ms, true);
                // The document title comes from the file name without its extension, so
                // "Sales.xml" becomes "Sales".
                var wrapper = await CreateSemanticModelDocumentAsync(semanticModelDef, ms, Path.GetFileNameWithoutExtension(file.FileName), session);
                await session.ApplyChangesAsync();
                // The answer is plain text carrying the new document id, the attachment id and the
                // model's own id and version.
                return Content($"Semantic data source created. DataSourceId = {wrapper.DocumentId}, AttachmentId = {wrapper.AttachmentId}, ModelId={semanticModelDef.Model.Id}, ModelVersion={semanticModelDef.Model.Version}");
            }
        }
    }
}
