using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.Helper;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Serilog;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;


namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    /// <summary>
    /// Define an Controller class of Analysis-Model plugin.
    /// </summary>
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        private Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Constructor of <see cref="AnalysisController"/>
        /// </summary>
        public AnalysisController(Microsoft.Extensions.Configuration.IConfiguration configuration, 
            Grapecity.Enterprise.Server.Services.IHttpLoopback2 httpLoopback2,
            Microsoft.Extensions.Logging.ILogger<AnalysisController> logger
            ) : base(configuration, httpLoopback2)
        {
            _logger = logger;
        }

        /// <summary>
        /// Business data document type in document folder.
        /// </summary>
        private const string DATA_MODEL_DOC_TYPE = "smdsc";
        /// <summary>
        ///  See https://github.com/dotnet/runtime/issues/14570
        /// </summary>
        private readonly System.StringComparer DefaultComparer = System.StringComparer.InvariantCulture;


		/// <summary>
		/// Open create page.
		/// </summary>
		/// <param name="env"><see cref="IHostEnvironment"/></param>
		/// <returns><see cref="IActionResult"/></returns>
		[Authorize(Roles = "create-semantic-model")]
        [HttpGet("/analytics/create")]
        public async Task<IActionResult> Create([FromServices] IHostEnvironment env, [FromServices] Grapecity.Enterprise.Server.Services.ISupportLanguageService supportLanguageService, [FromServices] Grapecity.Enterprise.Server.Services.ICustomThemeService themeService)
        {
            // Prepare initial data for creating page.
            SetDesignerInitData(string.Empty, env, themeService, supportLanguageService);
			return View("Views/Analysis/Index.cshtml");
        }

		/// <summary>
		/// Open edit page.
		/// </summary>
		/// <param name="id">Model's id.</param>
		/// <param name="env"><see cref="IHostEnvironment"/></param>
		/// <returns><see cref="IActionResult"/></returns>
		[HttpGet("/analytics/edit/{id?}")]
        public async Task<IActionResult> Edit(string id, [FromServices] IHostEnvironment env, [FromServices] Grapecity.Enterprise.Server.Services.ISupportLanguageService supportLanguageService, [FromServices] Grapecity.Enterprise.Server.Services.ICustomThemeService themeService)
        {
            // Prepare initial data for editing page.
            SetDesignerInitData(id, env, themeService, supportLanguageService);
            return View("Views/Analysis/Index.cshtml");
        }

		/// <summary>
		///  Get custom client css file url.
		/// </summary>
		/// <param name="cssName">Css file name. eg: "iframe.css".</param>
		/// <param name="theme">Current theme.</param>
		/// <param name="themeService">Theme service.</param>
		/// <returns>Css file uri.</returns>
		[HttpGet("/api/analysis/getcssurl")]
        [ProducesResponseType(typeof(string), 200)]
        public string GetCssUrl([FromQuery] string cssName, [FromQuery] string theme, [FromServices] Grapecity.Enterprise.Server.Services.ICustomThemeService themeService)
        {
            // The assembly version is part of the asset address, so a new plugin build gives new
            // addresses and browsers do not reuse files cached from an earlier build.
            var version = typeof(AnalysisController).Assembly.GetName().Version.ToString();
            var plugin_product_path = "analysis";
            return themeService.GenerateThemeFilesUrl(cssName, theme, version, plugin_product_path, default);
        }

        /// <summary>
        ///  Get web app url prefix of js resource.
        /// </summary>
        /// <returns> url prefix of js resource.</returns>
        [HttpGet("/api/analysis/getjsasseturlprefix")]
        [ProducesResponseType(typeof(string), 200)]
        public string getJsAssetUrlPrefix()
        {
            var version = typeof(AnalysisController).Assembly.GetName().Version.ToString();
            return "/api/PluginAssets/analysis-" + version;
        }
        /// <summary>
        /// Get customize properties
        /// </summary>
        /// <param name="config"><see cref="IConfiguration"/></param>
        /// <param name="factory"><see cref="IHttpClientFactory"/></param>
        /// <returns></returns>
        [HttpGet("/api/analysis/customizeProperties")]
        public async Task<IActionResult> CustomizeProperties([FromServices] IConfiguration config, [FromServices] IHttpClientFactory factory)
        {
            // IDENTSERVER_URL takes precedence over IdentityServer:Url; the URL then gets exactly
            // one slash before the API path, whether or not it ends with one.
            var authorizeUrl = config["IDENTSERVER_URL"] ?? config["IdentityServer:Url"];
            // Only a Bearer authorization header is forwarded; without one an empty Authorization
            // header is sent to the identity service.
            var authHeader = this.HttpContext.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
            var requestUri = new Uri(authorizeUrl.EndsWith("/")? authorizeUrl + "api/v1/users/available-context" : authorizeUrl + "/api/v1/users/available-context");
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri)
            {
                Headers = { { "Authorization", authHeader ?? "" } },
            };
            using (HttpClient client = factory.CreateClient("for-security-filter"))
            {
                HttpResponseMessage ResponseMsg = await client.SendAsync(request);
                string responseMsgBody = await ResponseMsg.Content.ReadAsStringAsync();
                // The identity service body is returned with status 200 whatever status that
                // service answered with.
                return Ok(responseMsgBody);
            }
        }

        /// <summary>
        /// Get organization properties
        /// </summary>
        /// <param name="config"><see cref="IConfiguration"/></param>
        /// <param name="factory"><see cref="IHttpClientFactory"/></param>
        /// <returns></returns>
        [HttpGet("/api/analysis/organizationProperties")]
        public async Task<IActionResult> OrganizationProperties([FromServices] IConfiguration config, [FromServices] IHttpClientFactory factory)
        {
            var authorizeUrl = config["IDENTSERVER_URL"] ?? config["IdentityServer:Url"];
            var authHeader = this.HttpContext.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
            // organizationProperties
            var requestUri = new Uri(authorizeUrl.TrimEnd('/') + "/api/v1/organizations/props?includeBuiltInProps=true");
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri)
            {
                Headers = { { "Authorization", authHeader ?? "" } },
            };
            using (HttpClient client = factory.CreateClient("for-security-filter"))
            {
                HttpResponseMessage ResponseMsg = await client.SendAsync(request);
                string responseMsgBody = await ResponseMsg.Content.ReadAsStringAsync();
                return Ok(responseMsgBody);
            }
        }


        #region Cache mode

        /// <summary>
        /// Try to get the global lock on the schema of an analysis model.
        /// </summary>
        /// <param name="client">The <see cref="IMonetDbClusterClient"/> in DI.</param>
        /// <param name="modelDocId">The document id of the Analysis Model.</param>
        /// <param name="node"><see cref="MonetDbNode"/> info for the db.</param>
        /// <param name="cancellationToken">Client cancellation for this request.</param>
        /// <returns><c>true</c> if lock operation succeeded; otherwise, <c>false</c> if timeout or failed.</returns>
        private static async Task<(bool LockTaken, string LockNo)> TryGetExclusiveLock(IMonetDbClusterClient client, ILockService lockService, ILockStore lockStore, string modelDocId, CancellationToken cancellationToken, MonetDbNode? node = null)
        {
            var schemaName = PatchSchemaName(modelDocId);
            // Every lock call goes through PatchSchemaName, so the schema name is always "N" +
            // document id, for example "N42" for id "42"; the lock, the node lookup and
            // FixedModelDocumentId in GetData must all use the same name.
            node ??= await client.FindMonetDbNodeAsync(schemaName, cancellationToken);
            // TimeSpan.Zero makes the attempt fail at once if another holder has the lock instead
            // of waiting; the lock lives for twice LockStore.LockDefaultTimeout, so one missed
            // heartbeat does not drop it.
            var result = await client.TryGetExclusiveLock(
                schemaName,
                node,
                null,
                TimeSpan.Zero,
                LockStore.LockDefaultTimeout * 2d,
                cancellationToken);
            if (result.LockTaken)
            {
                lockService.RegisterLockInfo(modelDocId, result.LockNo);
                lockService?.Logger?.LogTrace("User {@userInfo} get the lock {@lockNo} applied on model {modelDocId}", lockService.UserInfo, lockService.LockNo, lockService.ModelDocId);
                // The store entry is removed and then added, so a newly taken lock always replaces
                // any earlier service kept under the same document id.
                lockStore.RemoveService(modelDocId);
                lockStore.AddService(modelDocId, lockService);
            }
            return (result.LockTaken, result.LockNo);
        }

        /// <summary>
        /// Check whether the lock which specified by <paramref name="modelDocId"/> and <paramref name="lockNo"/> is active.
        /// </summary>
        /// <param name="client">The <see cref="IMonetDbClusterClient"/> in DI.</param>
        /// <param name="lockStore">The <see cref="LockStore"/> in DI.</param>
        /// <param name="modelDocId">The document id of the Analysis Model.</param>
        /// <param name="lockNo">The lock number (sequence id) which is expected to be checked.</param>
        /// <param name="changeExpiration">
        /// If this method is trigger by heartbeat sending by the current lock holder, and the checking result is active, 
        /// then here should be <c>true</c>.
        /// </param>
        /// <param name="refreshHeartbeatTime">
        /// If check the lock is success, update the UserInfo.LastEffectiveHeartbeatTime to now.
        /// </param>
        /// <returns><c>true</c> if the checking result is active; otherwise <c>false</c>.</returns>
        private static async Task<bool> CheckLockActive(IMonetDbClusterClient client, ILockStore lockStore, string modelDocId, string lockNo, bool changeExpiration = true, bool refreshHeartbeatTime = false)
        {
			// The stored lock service is used only when its LockNo matches the one given; with a
			// stale number the database check still runs, but neither the heartbeat time nor the
			// expiry in the store is touched.
			ILockService? lockService = lockStore.TryGetService(modelDocId, out var store) && store.LockNo == lockNo ? store : null;

			var schemaName = PatchSchemaName(modelDocId);
            var node = await client.FindMonetDbNodeAsync(schemaName);
            var isActive = await client.CheckExclusiveLock(schemaName, lockNo, node, refreshHeartbeatTime);
            // The non-short-circuit & evaluates both operands; both are already-computed booleans,
            // so the result equals that of &&.
            if(refreshHeartbeatTime & isActive)
            {
                if (lockService?.UserInfo != null)
                {
                    lockService.UserInfo.LastEffectiveHeartbeatTime = DateTime.Now;
					lockStore.RefreshService(modelDocId, lockService);
                }
            }

			if (lockService != null && changeExpiration && isActive)
			{
				lockStore.RefreshExpire(modelDocId);
			}

			return isActive;
        }

        /// <summary>
        /// Release the lock which specified by <paramref name="modelDocId"/> and <paramref name="lockNo"/>.
        /// </summary>
        /// <param name="client">The <see cref="IMonetDbClusterClient"/> in DI.</param>
        /// <param name="lockStore">The <see cref="LockStore"/> in DI.</param>
        /// <param name="modelDocId">The document id of the Analysis Model.</param>
        /// <param name="lockNo">The lock number (sequence id) which is expected to be checked.</param>
        private static async Task<bool> ReleaseLock(IMonetDbClusterClient client, ILockStore lockStore, string modelDocId, string lockNo)
        {
            var schemaName = PatchSchemaName(modelDocId);
            var node = await client.FindMonetDbNodeAsync(schemaName);
            var result = await client.ReleaseExclusiveLock(schemaName, lockNo, node);
            var removed = false;
            if (result.Released)
            {
                removed = lockStore.RemoveService(modelDocId);
            }

            // The result is true when the database released the lock or the store entry was
            // removed; the store entry is removed only after a database release.
            return result.Released||removed;
        }

        private static string PatchSchemaName(string modelDocId) => "N" + modelDocId;

		/// <summary>
		/// Create DataSource by the input
		/// </summary>
		/// <param name="executeSession"></param>
		/// <param name="dataSourceInfo"></param>
		/// <returns></returns>
		private EmbeddedDataSource CreateDataSource(IExecuteSession executeSession, DataSourceInfoViewModel dataSourceInfo)
		{
			if(dataSourceInfo.Type == DataSourceType.Embedded)
			{
				return new EmbeddedDataSource()
				{
					Provider = dataSourceInfo.Provider,
 					ConnectionString = dataSourceInfo.ConnectionString
				};
			}
			else if (dataSourceInfo.Type == DataSourceType.Shared)
			{
				DataSourceDocument doc = executeSession.GetAttachmentContent<Document, DataSourceDocument>(dataSourceInfo.DocumentId);
				// A shared data source whose connection string holds tenant or user context tokens
				// is refused with error 98036, since the cached data is loaded once and kept for
				// every reader of the model.
				if (ConnectionStringChecker.HasTenantContextTokens(doc.ConnectionString) || ConnectionStringChecker.HasUserContextTokens(doc.ConnectionString))
				{
					throw new AnalysisControllerException(98036);
				}
				return new EmbeddedDataSource()
				{
					ConnectionString = doc.ConnectionString,
					Provider = doc.Provider,
				};
			}
			else
			{
				// Only Embedded and Shared data sources are accepted; any other type throws, and
				// GetData turns the exception into a failed response.
				throw new InvalidOperationException("Unsupport DataSourceType enum.");
			}
		}

        private static async Task UpdateLastModified(IStorageSessionFactory sessionFactory, string documentId)
        {
            // The session is opened as local admin so the refresh stamp can be written whatever
            // the requesting user's rights.
            using (IStorageSession session=sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
            {
                var doc = await session.GetAsync<Document>(documentId);
                // The stamp is DateTime.Now in ticks as a decimal string, so it is local time, not
                // UTC.
                doc.Value.Meta = Utils.AddOrUpdateDocumentMeta(doc.Value.Meta, "ANALYSIS_MODEL_LAST_REFRESH", DateTime.Now.Ticks.ToString());
                // 不修改最后访问时间和最后修改时间; a null comment keeps the revision's comment
                await session.SilentUpdateAsync(documentId, doc.Value, doc.AttachmentId, null);
                // to save the change
                await session.ApplyChangesAsync();
            }
		}

		/// <summary>
		/// 触发数据获取动作。在该动作完成之前，<see cref="GetDataResponseViewModel.QueryId"/> 一直有效。该Id对应的查询动作可以通过心跳和状态检查API来管理。
		/// </summary>
		/// <returns><see cref="ModelingApiResponse"/> which member <see cref="ModelingApiResponse.Result"/> is instance of <see cref="GetDataResponseViewModel"/>.</returns>
		[HttpPost("/api/analysis/cachemode/getdata")]
		[ProducesResponseType(typeof(ModelingApiResponse), 200)]
		public async Task<IActionResult> GetData(
			[FromBody] GetDataRequestViewModel viewModel,
			[FromServices] IExecuteSession executeSession,
			[FromServices] IMonetDbCacheFactory monetDbCacheFactory,
			[FromServices] IMonetDbClusterClient client,
			[FromServices] IStorageSessionFactory sessionFactory,
			[FromServices] ICacheModeTaskStore cacheModeTaskStore,
			[FromServices] ILockStore lockStore,
			[FromServices] INotifyCenter notify
			)
		{
			// Every entity must carry at least one attribute; an empty list of entities or
			// attributes is rejected as a bad request before the lock is checked.
			if (viewModel == null ||
				string.IsNullOrEmpty(viewModel.DocumentId) ||
				string.IsNullOrEmpty(viewModel.LockNo) ||
				viewModel.DataSourceInfo == null ||
				viewModel.Entities == null || viewModel.Entities.Count == 0 ||
				viewModel.Entities.Any(entity => entity.Attributes == null || entity.Attributes.Count == 0))
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}

			try
			{
                // changeExpiration is false here, so loading data checks the lock without
                // extending its expiry in the lock store; only Heartbeat keeps the lock alive, and
                // a stale lock number fails with error 98029 before any data source is opened.
                var active = await CheckLockActive(client, lockStore, viewModel.DocumentId, viewModel.LockNo, false);
                if (!active)
                {
                    throw new AnalysisControllerException(98029);
                }

                IModelBuilder modelBuilder = ModelBuilderFactory.GetModelBuilder()
					.UseEmbeddedDatasource(CreateDataSource(executeSession, viewModel.DataSourceInfo));
				foreach (var entityViewModel in viewModel.Entities)
				{
					modelBuilder.AddEntity(entityViewModel.Name, (entityBuilder)=>
					{
						entityBuilder.SetEntityId(entityViewModel.Id)
							.SetBinding(entityViewModel.Binding, entityViewModel.BindingType.ToModel());
						foreach (var attributeViewModel in entityViewModel.Attributes)
						{
							// Only column attributes are copied into the cache; expression
							// attributes are skipped, so an entity may end up with fewer columns
							// than the request listed.
							if(attributeViewModel.BindingType != ViewModelAttributeBindingType.DatabaseTableColumn)
							{
								continue;
							}
							entityBuilder.AddAttribute(attributeViewModel.Name, attributeBuilder => attributeBuilder
								.SetAttributeId(attributeViewModel.Id)
								.SetBinding(attributeViewModel.Binding, AttributeBindingType.Native)
								.SetDataType(attributeViewModel.DataType.ToModel())
								.SetCLRDataType(attributeViewModel.CLRDataTypeName)
								.IsNullable(attributeViewModel.IsNullable));
						}
					});
				}
				string queryId = Guid.NewGuid().ToString();

				var model = modelBuilder.Build();
				var entities = model.Model.Entities.ToArray();

				var taskInfo = cacheModeTaskStore.CreateAndStore(queryId);
				var task = taskInfo.GetTask();

				// UserContext.Current is set from this request's claims before the load starts, so
				// the load sees the requesting user; it is set here, not inside the continuation,
				// because the continuation may run on another thread after the request has ended.
				UserContext.Current = (UserContext)this.HttpContext.User.Claims.ToArray();
				// The load is started without awaiting it, so this request returns the query id at
				// once and the client polls QueryGetDataState with that id; the progress recorder
				// writes per-entity progress into taskInfo, which that endpoint reads back.
				monetDbCacheFactory.GetData(
					new ModelId()
					{
						ModelDocumentId = viewModel.DocumentId,
						FixedModelDocumentId = PatchSchemaName(viewModel.DocumentId)
					},
                    entities,
                    null,
					cancellationToken: default,
					new[] { new GetDataProgressRecorderProvider(ref taskInfo, entities) },
                    null).ContinueWith(
					(t) => {
						if (t.IsFaulted)
						{
							task.LogFail(t.Exception);
							return null;
						}
						task.LogSuccess();
						var r = t.Result;
						// The continuation does not run when the load task was cancelled, and a
						// faulted load only marks the task above, so success is true whenever this
						// runs; on failure no last-refresh meta is written and no "ModelLoaded"
						// message is sent, and QueryGetDataState reports the failure.
						bool success = t.IsCompleted & !t.IsCanceled & t.Status == TaskStatus.RanToCompletion;
                        // The refresh stamp is written fire-and-forget; a failure in it does not
                        // stop the notification below or change the result returned by the
                        // continuation.
                        _ = UpdateLastModified(sessionFactory, viewModel.DocumentId);
                        notify.Trigger("ModelLoaded", new DataLoadRequestInfo()
							{
								success = success,
								DocId = viewModel.DocumentId,
								LockNo = viewModel.LockNo
							});
						return r;
					},
					TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);

				return Json(new ModelingApiResponse()
				{
					Succeeded = true,
					Result = new GetDataResponseViewModel()
					{
						QueryId = queryId
					}
				});
			}
			catch (Exception ex)
			{
				return Json(BuildResultOnException(AnalysisControllerException.GetDataFailed(ex)));
			}
		}

		/// <summary>
		/// 查询载入数据的状态
		/// </summary>
		/// <param name="queryId"></param>
		/// <returns><see cref="ModelingApiResponse"/> which member <see cref="ModelingApiResponse.Result"/> is instance of <see cref="QueryGetDataState"/>.</returns>
        [HttpGet("/api/analysis/cachemode/getdata/query/{queryId}")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult QueryGetDataState(string queryId, [FromServices] ICacheModeTaskStore cacheModeTaskStore)
        {
			if(string.IsNullOrEmpty(queryId))
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}
			// An unknown query id is answered like a malformed request, with no separate not-found
			// result.
			if (!cacheModeTaskStore.TryGetTaskInfo(queryId, out var taskInfo))
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}
            var task = taskInfo.GetTask();
            // A faulted load task turns the whole query into a failure response, and per-entity
            // progress is then not returned.
            if (task.IsFaulted)
			{
				return Json(BuildResultOnException(AnalysisControllerException.GetDataFailed(task.Exception)));
			}
			var result = new QueryGetDataState()
			{
				Completed = task.IsCompleted,
				EntityProcesses = taskInfo.GetAllEntityProcesses().Select(p => 
				{
					var entityProcessViewModel = new EntityProcessViewModel()
					{
						EntityId = p.EntityId,
						Completed = (p.EntityStatus ?? EntityStatus.Running) != EntityStatus.Running,
						Progress = p.Progress
					};
					if (entityProcessViewModel.Completed)
					{
						if(p.EntityStatus == EntityStatus.Successful)
						{
							entityProcessViewModel.Succeeded = true;
							entityProcessViewModel.RowCount = p.RowCount;
                        }
						else
                        {
							entityProcessViewModel.Succeeded = false;
							// A failed entity reports the error code stored under "_errorCode" in
							// the exception data when there is one, and 98031 otherwise.
							entityProcessViewModel.ErrorCode = p.Exception.Data.Contains("_errorCode") ? (int)p.Exception.Data["_errorCode"] : 98031;
							entityProcessViewModel.InnerError = (InnerError)p.Exception;
                        }
					}
					return entityProcessViewModel;
				}).ToArray()
			};
            return Json(new ModelingApiResponse()
			{
				Succeeded = true,
				Result = result
			});
		}

        /// <summary>
        /// 发送心跳，保存文档锁。如果该心跳接口长时间没有被调用（即心跳超时），则保存文档锁的动作会被取消。
        /// </summary>
        /// <returns>Return value is a instances of <see cref="HeartbeatResponseViewModel"/>
        /// indicate whether the sending <c>LockNo</c> is expectedly recorded in server side.</returns>
        [HttpPost("/api/analysis/cachemode/heartbeat")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public async Task<IActionResult> Heartbeat(
			[FromBody] HeartbeatRequestViewModel viewModel, 
            [FromServices] IMonetDbClusterClient client,
            [FromServices] ILockStore lockStore)
        {
			if(viewModel == null)
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}
			var modelDocId = viewModel.ModelDocId;
			var lockNo = viewModel.LockNo;
			if (string.IsNullOrEmpty(modelDocId) || string.IsNullOrEmpty(lockNo))
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}

			try
			{
                var isActive = await CheckLockActive(client, lockStore, modelDocId, lockNo, true, true);

                return Json(new ModelingApiResponse()
				{
					Succeeded = true,
					Result = new HeartbeatResponseViewModel()
					{
						IsActive = isActive
					}
				});
			}
			catch (Exception ex)
			{
				return Json(BuildResultOnException(AnalysisControllerException.CheckEditLockInCacheModeFailed(ex)));
			}
		}

		/// <summary>
		/// 获取默认名称
		/// </summary>
		/// <returns><see cref="ModelingApiResponse"/> which member <see cref="ModelingApiResponse.Result"/> is instance of <see cref="string"/>.</returns>
		[HttpGet("/api/analysis/cachemode/defaultname")]
		[ProducesResponseType(typeof(ModelingApiResponse), 200)]
		public IActionResult GetDefaultName([FromServices] IStorageSession session)
		{
			// Only titles that start with "Default_" can clash, so only those are loaded; the
			// comparison is culture-sensitive string StartsWith.
			var docTitles = session.Query<Document>().Select(p => p.Value.Title).Where(p => p.StartsWith("Default_")).ToHashSet();
			var prefix = "Default_";
			var index = 1;

			var docTitle = prefix + index;
			// The first free number is taken from 1 upward; with "Default_1" and "Default_2" taken
			// the result is "Default_3", even if a higher number such as "Default_5" also exists.
			while (docTitles.Contains(docTitle))
			{
				docTitle = prefix + (++index);
			}

			return Json(new ModelingApiResponse()
			{
				Succeeded = true,
				Result = new { name = docTitle }
			});
		}

		#endregion
	}

    }
