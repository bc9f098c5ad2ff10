/*
 * Serves the dataset editor: it renders the editor page for a document the caller may read,
 * returns dataset detail chosen by file extension, streams preview rows, checks a posted dataset
 * model, and creates or updates dataset documents. Add and update follow one path. Each checks the
 * name and rejects a title that already exists, ignoring case. It then converts the view model,
 * builds a query parameter, regenerates the SQL and validates a clone. Next it saves through the
 * operative dataset service and applies the session changes. Last it writes an audit entry, either
 * at once or through a worker task when the dataset is indexed. In every validation step, warnings
 * pass and the first non-warning result becomes the error response.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using static GrapeCity.Enterprise.Data.DatasetManager.DatasetModelValidators;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using CorrelationId.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {
        /// <summary>
        /// 打开Dataset编辑器
        /// </summary>
        /// <param name="id">资源id</param>
        /// <returns></returns>
        [HttpGet("/datasets/edit/{id?}")]
        public async Task<IActionResult> Index(
            string id, [FromServices] IStorageSession documentSession, [FromServices] IHostEnvironment env,
            [FromServices] IConfiguration config, [FromServices] ILogger<DatasetController> logger,
            [FromServices] ICustomThemeService themeService,
            [FromServices] ISupportLanguageService supportLanguageService, [FromServices] ILicenseService licenseService)
        {
            // An EntityNotFoundException redirects without logging. Any other exception is logged
            // and then falls through to the same error redirect, so the view is returned only on
            // the permission-granted path.
            try
            {
                // This is set before the permission check, so it is filled even on requests that
                // end in a redirect.
                ViewBag.LicensedPlugins = licenseService.GetLicensedPlugins();

                // When the read permission check returns false, control skips the block and
                // reaches the final redirect, the same as a failure.
                if (await documentSession.HasPermissionsAsync<Document>(id, Operations.Read))
                {
                    var doc = await documentSession.GetAsync<Document>(id);

                    var documentType = "";
                    // The leading dot is trimmed first, so ".cdst" and "cdst" both map to
                    // CachedDataset. An extension outside these four leaves documentType at its
                    // initial value.
                    switch (doc.Value.FileExt.TrimStart('.'))
                    {
                        case "dst":
                            documentType = DatasetConstants.DirectDataset;
                            break;
                        case "cdst":
                            documentType = DatasetConstants.CachedDataset;
                            break;
                        case "sdst":
                            documentType = DatasetConstants.StreamingDataset;
                            break;
                        case "pdst":
                            documentType = DatasetConstants.PushDataset;
                            break;
                    }
                    ViewBag.Type = documentType;
                    SetDesignerInitData(id, env, config, themeService, supportLanguageService);
                    return View();
                }
            }
            catch (EntityNotFoundException)
            {
                // A missing document gets the error page directly, with no log entry.
                return Redirect("/error/?errorid=common_10003&hidebackbtn=true");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Set dataset designer init data failed.");
            }
            // Reached when read permission is denied or after a logged exception.
            return Redirect("/error/?errorid=common_10003&hidebackbtn=true");
        }

        /// <summary>
        /// 获取dataset基本信息
        /// </summary>
        /// <param name="param">dataset资源id</param>
        /// <param name="documentSession"></param>
        /// <returns></returns>
        [HttpGet("getdatasetdetail/{param?}")]
        [ProducesResponseType(typeof(DatasetViewModel), 200)]
        public async Task<IActionResult> GetDatasetDetailAsync(string param, [FromServices] IStorageSession documentSession)
        {
            // A null or empty id is rejected before any storage lookup.
            if (string.IsNullOrEmpty(param))
            {
                return BadRequest("Invalid parameter.");
            }

            var model = await documentSession.GetAsync<Document>(param);

            // A null document from storage also yields BadRequest rather than an exception further
            // down.
            if (model == null)
            {
                return BadRequest("Invalid parameter.");
            }

            DatasetViewModel resultModel;

            // Only the streaming and push extensions get their own loaders. Any other extension,
            // including direct and cached datasets, goes to the normal detail path.
            if (model.Value.FileExt.TrimStart('.') == DatasetConstants.StreamingDatasetFileExtension)
            {
                resultModel = await GetStreamingDatasetDetailAsync(param, documentSession);
            }
            else if (model.Value.FileExt.TrimStart('.') == DatasetConstants.PushDatasetFileExtension)
            {
                resultModel = await GetPushDatasetDetailAsync(param, documentSession);
            }
            else
            {
                resultModel = await GetNormalDatasetDetailAsync(param, documentSession);
            }
            return Ok(resultModel);
        }

        /// <summary>
        /// 在预览工具栏上直接请求预览数据 
        /// </summary>
        /// <param name="param">文档资源id</param>
        /// <param name="rowLimit">查询行数限制</param>
        [HttpGet("getData/{param?}")]
        public async Task<IActionResult> GetData(
            string param,
            [FromQuery(Name = "rowLimit")] int? rowLimit,
            [FromServices] IStorageSession documentSession,
            [FromServices] IDatasetManager datasetManager,
            [FromServices] IActionContextAccessor actionContextAccessor,
            [FromServices] IActionResultExecutor<JsonResult> executor)
        {
            // The query parameter is built from the stored document id, so the preview runs
            // against the saved dataset and not against any editor state.
            var parameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(User, documentSession, param, false, null, true);
            // QueryData returns a result and a cleanup handle. This method does not release the
            // handle; it passes the handle to GetPreviewData along with the result.
            var (result, cleanUp) = datasetManager.QueryData(parameter, rowLimit);
            return await GetPreviewData(result, false, cleanUp, actionContextAccessor.ActionContext, executor);
        }

        /// <summary>
        /// 验证数据集
        /// </summary>
        /// <param name="viewModel">数据集视图模型</param>
        /// <param name="documentSession"></param>
        /// <param name="datasetManager"></param>
        /// <param name="modelValidatorFactory"></param>
        /// <returns></returns>
        [HttpPost("validateDataset")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> ValidateDataset(
            [FromBody]PreviewDatasetViewModel viewModel,
            [FromServices] IStorageSession documentSession,
            [FromServices] IDatasetManager datasetManager,
            [FromServices] IDatasetModelValidatorFactory modelValidatorFactory)
        {
            var datasetViewModel = viewModel.DataSetDoc;
            var parameterValues = viewModel.Parameters;
            // The posted model is converted but never saved; every check below runs on this
            // temporary data model.
            var tempDatasetDoc = datasetViewModel.ToDataModel();
            var parameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(User, documentSession, tempDatasetDoc, true,
                parameterValues, true);

            // This validator is built from four named checks rather than the factory's Default set
            // used by add and update, and its context carries no ProviderManager.
            var validator = modelValidatorFactory.Build(ctx => ctx
                                                              .AddValidationItem<CheckFieldReferencesValidator>()
                                                              .AddValidationItem<CheckParametersValidator>()
                                                              .AddValidationItem<CheckFilterConditionsValidator>()
                                                              .AddValidationItem<CheckIncrementalUpdateDatasetValidator>());

            var validationResults = validator.Validate(new DatasetModelValidatorContext
            {
                DatasetDoc = tempDatasetDoc,
                DatasourceInfoList = parameter.DataSourceInfos.ToList(),
            });
            // Only non-warning results block. For results [warning W, error A, error B], A is
            // returned with its code, message and variables.
            if (validationResults.Any(r => !r.IsWarning))
            {
                var error = validationResults.First(r => !r.IsWarning);
                
                return new ErrorResult(error.ErrorCode, error.Message, error.Variables);
            }

            // Once the model passes validation, the query runs with a row limit of 0 and its
            // cleanup is released at once. An exception thrown by QueryData propagates out of the
            // action instead of returning true.
            var (resultProvider, cleanup) = datasetManager.QueryData(parameter, 0);
                cleanup.Release();
            return Ok(true);
        }

        /// <summary>
        /// 添加数据集
        /// </summary>
        /// <param name="viewModel">数据集视图模型</param>
        /// <param name="documentSession"></param>
        /// <param name="datasetMgr"></param>
        /// <param name="auditLogService"></param>
        /// <param name="correlationContextAccessor"></param>
        /// <param name="services"></param>
        /// <param name="taskMgr"></param>
        /// <param name="modelValidatorFactory"></param>
        /// <param name="datasetSvc"></param>
        /// <returns></returns>
        [HttpPost("addDataset")]
        [Authorize(Roles = "create-dataset")]
        public async Task<IActionResult> AddDataset(
            [FromBody]DatasetViewModel viewModel,
            [FromServices] IStorageSession documentSession,
            [FromServices] IDatasetManager datasetMgr,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IServiceProvider services,
            [FromServices] IDatasetTaskManager taskMgr,
            [FromServices] IDatasetModelValidatorFactory modelValidatorFactory,
            [FromServices] IOperativeDatasetService datasetSvc)
        {
            // A missing body is rejected before name or storage checks.
            if (viewModel == null)
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError("dataset view model"));
            }

            // The name is checked before the database query, so a malformed name never reaches
            // storage.
            if (!Grapecity.Enterprise.Server.Dataset.Utils.Utils.IsValidDocumentName(viewModel.Name))
            {
                return new ErrorResult(DatasetPluginErrors.InvalidDocumentNameError());
            }

            // The duplicate check compares lowercased titles across all dataset documents. For
            // example, "Sales" is refused when "sales" already exists.
            if (await documentSession.Query<Document>().Where(d =>
                d.Value.DocumentType == DatasetConstants.DocumentType && d.Value.Title.ToLower() ==
                viewModel.Name.ToLower()).AsAsync(documentSession).AnyAsync())
            {
                return new ErrorResult(DatasetPluginErrors.DatasetAlreadyExistsError(viewModel.Name));
            }

            // The converted model is replaced below by parameter.DataSetDocument, so what gets
            // saved is the document the helper and SQL generation worked on.
            var datasetDocument = viewModel.ToDataModel();
            var parameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(User, documentSession, datasetDocument, true,
                null, true);
            // Display-name conversion runs before SQL generation, and both run before validation,
            // so the validators see the generated command.
            FennetixQueryParameterHelper.DatasetModelConverterWithDisplayName(parameter, true);
            datasetMgr.GenerateSqlCommand(parameter);

            datasetDocument = parameter.DataSetDocument;

            //这里使用一个DataSetDocument做校验,校验时为了不影响正常数据,所以复制一个dataset在验证完后自动销毁.
            var cloneDatasetDoc = (DataSetDocument)datasetDocument.Clone();
            // The clone keeps validators from altering the document that will be saved. The
            // Default rule set runs here with the provider manager, unlike ValidateDataset.
            var validationResults = modelValidatorFactory.Default.Validate(new DatasetModelValidatorContext { 
                DatasetDoc = cloneDatasetDoc, 
                DatasourceInfoList = parameter.DataSourceInfos.ToList(), 
                ProviderManager = datasetMgr.ProviderManager });
            // As in ValidateDataset, warnings are ignored and the first blocking error is
            // returned, so nothing is saved.
            if (validationResults.Any(r => !r.IsWarning))
            {
                var error = validationResults.First(r => !r.IsWarning);

                return new ErrorResult(error.ErrorCode, error.Message, error.Variables);
            }


            Envelope<Document> docEnv;
            try
            {
                // Any exception from adding or applying changes becomes an internal server error
                // carrying the exception message, and no audit entry is written.
                docEnv = await datasetSvc.AddDatasetAsync(documentSession, datasetDocument, viewModel.TagIds, viewModel.Comment, null);
                documentSession.ApplyChanges();
            }
            catch (Exception e)
            {
                return new ErrorResult(DatasetPluginErrors.InternalServerError(e.Message));
            }
     
            {
                // The audit record is built only after a successful save, from the new envelope's
                // id, title and version plus the generated command text. An empty comment is
                // replaced by a default message.
                var (requestInfo, user) = AuditLogImpl.BuildRequestInfoAndUser(HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId,
                    "Create", docEnv.Id, docEnv.Value.Title, "dataset", docEnv.Version.ToString(),
                    datasetDocument.Query.CommandText, comment: string.IsNullOrEmpty(viewModel.Comment)?"Document created successfully": viewModel.Comment);

                // The local function captures requestInfo. A non-empty description overrides the
                // record's description, while null keeps the one set when the record was built.
                void audit(string description)
                {
                    if (!string.IsNullOrEmpty(description))
                    {
                        requestInfo.Description = description;
                    }

                    AuditLogImpl.AddDocumentAuditLogSync(auditLogService, requestInfo, user);
                };
                // For an indexed dataset, audit is handed to the worker task as a callback, so
                // logging happens through that task. Otherwise it is logged immediately with the
                // built description.
                if (viewModel.Indexed)
                {
                    await taskMgr.RunCotTaskInWorkerAsync(services, documentSession.CurrentUser, docEnv.Id, audit);
                }
                else
                {
                    audit(null);
                }
            }
            // The response pairs the new id with the posted view model as received, not with the
            // regenerated document.
            return Ok(new { Id = docEnv.Id, Content = viewModel });
        }

        /// <summary>
        /// 更新数据集
        /// </summary>
        /// <param name="param">数据集id</param>
        /// <param name="viewModel">viewModel</param>
        /// <param name="documentSession"></param>
        /// <param name="datasetMgr"></param>
        /// <param name="auditLogService"></param>
        /// <param name="correlationContextAccessor"></param>
        /// <param name="services"></param>
        /// <param name="taskMgr"></param>
        /// <param name="modelValidatorFactory"></param>
        /// <param name="datasetSvc"></param>
        /// <returns></returns>
        [HttpPut("updateDataset/{param?}")]
        public async Task<IActionResult> UpdateDataset(string param,
            [FromBody] DatasetViewModel viewModel,
            [FromServices] IStorageSession documentSession,
            [FromServices] IDatasetManager datasetMgr,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IServiceProvider services,
            [FromServices] IDatasetTaskManager taskMgr,
            [FromServices] IDatasetModelValidatorFactory modelValidatorFactory,
            [FromServices] IOperativeDatasetService datasetSvc)
        {
            // A missing body is rejected before the name check.
            if (viewModel == null)
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError("dataset id"));
            }

            if (!Grapecity.Enterprise.Server.Dataset.Utils.Utils.IsValidDocumentName(viewModel.Name))
            {
                return new ErrorResult(DatasetPluginErrors.InvalidDocumentNameError());
            }

            // The duplicate check below skips this id, so renaming a dataset to its own title in
            // other casing, for example "Sales" to "SALES", is allowed.
            var docEnv = documentSession.Get<Document>(param);
            if (await documentSession.Query<Document>().Where(d =>
                d.Id != param &&
                d.Value.DocumentType == DatasetConstants.DocumentType &&
                d.Value.Title.ToLower() == viewModel.Name.ToLower()).AsAsync(documentSession).AnyAsync())
            {
                return new ErrorResult(DatasetPluginErrors.DatasetAlreadyExistsError(viewModel.Name));
            }

            var datasetDocument = viewModel.ToDataModel();
            var parameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(User, documentSession,
                datasetDocument, true, null, true);
            FennetixQueryParameterHelper.DatasetModelConverterWithDisplayName(parameter, true);
            datasetMgr.GenerateSqlCommand(parameter);

            datasetDocument = parameter.DataSetDocument;

            //这里使用一个DataSetDocument做校验,校验时为了不影响正常数据,所以复制一个dataset在验证完后自动销毁.
            var cloneDatasetDoc = (DataSetDocument)datasetDocument.Clone();
            // Validation runs on a clone with the Default rule set and the provider manager, the
            // same as when a dataset is added.
            var validationResults = modelValidatorFactory.Default.Validate(new DatasetModelValidatorContext
            {
                DatasetDoc = cloneDatasetDoc,
                DatasourceInfoList = parameter.DataSourceInfos.ToList(),
                ProviderManager = datasetMgr.ProviderManager
            });

            if (validationResults.Any(r => !r.IsWarning))
            {
                var error = validationResults.First(r => !r.IsWarning);

                return new ErrorResult(error.ErrorCode, error.Message, error.Variables);
            }

            // The stored attachment is read before the update overwrites it, capturing the Indexed
            // flag the dataset had before this request.
            var originalIndexed = false;
            var model = await documentSession.GetAttachmentContentAsync<Document, DataSetDocument>(docEnv);
            originalIndexed = model.Indexed;


            try
            {
                // The update receives the data source infos gathered for the new model and returns
                // a new envelope, whose Version is recorded in the audit entry.
                docEnv = await datasetSvc.UpdateDatasetAsync(documentSession, docEnv, datasetDocument, parameter.DataSourceInfos.ToList(), viewModel.Comment);
                await documentSession.ApplyChangesAsync();
            }
            catch (NoEntityPermissionException)
            {
                // A permission failure during the update or apply step maps to a dedicated error.
                // It is caught before the generic handler, which would otherwise report it as an
                // internal error.
                return new ErrorResult(DatasetPluginErrors.NoPermissionToUpdateDatasetError());
            }
            catch (Exception e)
            {
                return new ErrorResult(DatasetPluginErrors.InternalServerError(e.Message));
            }

            // Unlike the add path, the audit record uses the route id and the regenerated
            // document's name rather than the envelope title.
            var (requestInfo, user) = AuditLogImpl.BuildRequestInfoAndUser(HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId,
                "Update", param, datasetDocument.Name, "dataset", docEnv.Version.ToString(),
                datasetDocument.Query.CommandText,comment: string.IsNullOrEmpty(viewModel.Comment)?"Document updated successfully": viewModel.Comment);

            // This is the same callback pattern as in AddDataset: a non-empty description replaces
            // the one built with the record, then the entry is written.
            void audit(string description)
            {
                if (!string.IsNullOrEmpty(description))
                {
                    requestInfo.Description = description;
                }
                AuditLogImpl.AddDocumentAuditLogSync(auditLogService, requestInfo, user);
            };

            if (viewModel.Indexed)
            {
                // For an indexed dataset, the worker task receives the audit callback plus further
                // arguments that the add path leaves at their defaults.
                await taskMgr.RunCotTaskInWorkerAsync(services, documentSession.CurrentUser, param, audit, true, null, true);
            }
            else
            {
                audit(null);
            }
            // The response echoes the route id and the posted view model.
            return Ok(new { Id = param, Content = viewModel });
        }
    }
}
