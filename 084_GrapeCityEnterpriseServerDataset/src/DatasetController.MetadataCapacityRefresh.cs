/*
 * Serves dataset endpoints over storage sessions opened per call. They read a data source's
 * database metadata, estimate the result size of a dataset query, and refresh a dataset by running
 * one worker task per tenant with access to the document. For the estimate, the query's command
 * text and the data sources it references go through the query service's analyzer and then its
 * estimator. Helpers parse JSON-encoded query parameters, check a parent/child extraction request
 * against the analyzer's single-select output, and stream rows lazily from a data reader. A nested
 * collector walks a semantic model's entities, roles and lookups, gathering reachable entities and
 * error texts, with a visited set to stop re-entry.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.Streaming.Host;
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset
{
	public partial class DatasetController : NoCacheControllerBase<DatasetController>
	{
		/// <summary>
		/// Opens a session, gets a database connection for the data source document, and returns
		/// its metadata through WrapResult. The connection is closed after the awaited read and
		/// before the result is returned.
		/// </summary>
		[Route("datasources/metadata"), HttpPost, AuditLog("meta", "datasourceId", typeof(string))]
		public virtual async Task<ActionResult<MetaSource>> GetDataSourceMetadata([FromBody] DataEndpointQueryModel.DataSource model)
		{
			using IExecuteSession executeSession = this.CreateSession();
			// The title is read before the connection so the local helper's error message can name
			// the document.
			string documentTitle = await this.GetDocTitleAsync(executeSession, model.DatasourceId);
			DbConnection connection = await base.QueryService.GetConnectionAsync<Grapecity.Enterprise.Server.Storage.Document, DataSourceModel>(executeSession, model.DatasourceId);
			// The metadata read is handed to WrapResult as a delegate, and WrapResult builds the
			// ActionResult from it.
			ActionResult<MetaSource> result = await base.WrapResult<MetaSource>(async () => await connection.GetDbMetaAsync());
			DbConnection connection1 = connection;
			await this.CloseConnectionAsync(connection1);
			return result;

			// Any exception while loading the document is swallowed, so a failed load and a
			// missing document both end in a StreamDataHostException that wraps a 2103 bad request
			// naming the data source id and title.
			async Task<DataSourceDocument> GetDataSourceDocumentAsync(string docId)
			{
				DataSourceDocument doc = null;
				try
				{
					doc = await executeSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(docId, null);
				}
				catch
				{
				}
				if (doc == null)
					throw new StreamDataHostException(this.BadRequest(new
					{
						statusCode = 2103,
						target = model.DatasourceId,
						message = "Can't read specified datasource document'" + documentTitle + "'."
					}));
				return doc;
			}
		}

		/// <summary>
		/// Loads the dataset document and registers each data source its command text references as
		/// an analyzer data source. It then analyzes the query, builds an estimate from the text
		/// and the analysis, and asks the query service to size the result. Only failures in the
		/// sizing step become a 417001 bad request carrying the exception text. Load or analysis
		/// failures before it propagate to the caller.
		/// </summary>
		[Route("datasources/estimate/capacity/{id}"), HttpPost]
		public virtual async Task<ActionResult> DocumentReferenceCheckAsync(string id)
		{
			using IExecuteSession documentSession = this.CreateSession();
			GrapeCity.Enterprise.Data.Abstraction.DataSetDocument source = await documentSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSetDocument>(id, null);
			// OfType keeps only the dataset query sources, so any other kind of source in the text
			// is not sent to the analyzer.
			IEnumerable<DataSetQuerySource> allDatasetGroup = base.QueryService.GetQuerySources(source.Query.CommandText).OfType<DataSetQuerySource>();
			AnalysisQueryProviderOption option = new AnalysisQueryProviderOption();
			foreach (DataSetQuerySource dataSetQuerySource in allDatasetGroup)
			{
				// Sources are loaded one after another, and GetDatasourceInfo rethrows, so one
				// unreadable data source document aborts the whole estimate.
				DataSourceInfo sourceInfo = await GetDatasourceInfo(dataSetQuerySource, documentSession);
				option.Datasources.Add(new AnalysisQueryProviderOption.Datasource()
				{
					ID = sourceInfo.Id,
					Type = sourceInfo.Provider.ToString(),
					ConnectionStr = sourceInfo.ConnectionString
				});
			}
			// The dataset itself is added under the route id, which the analysis output is keyed
			// against.
			option.Datasets.Add(new AnalysisQueryProviderOption.Dataset()
			{
				Content = source.Query.CommandText,
				ID = id
			});
			string analyzeResult = base.QueryService.AnalyzeDataQuery(option);
			EstimateResult estimateResult = Grapecity.Enterprise.Server.Dataset.Model.Extensions.EstimateGdataCapacity(source.Query.CommandText, analyzeResult);
			try
			{
				base.QueryService.EstimateQueryResultSize(option, estimateResult);
			}
			catch (AnalysisServiceException ex)
			{
				return base.BadRequest(new
				{
					statusCode = 417001,
					message = ex.ToString()
				});
			}
			catch (Exception ex)
			{
				return base.BadRequest(new
				{
					statusCode = 417001,
					message = ex.ToString()
				});
			}
			// Appending "" turns a null summary or detail into an empty string, so the response
			// always has both JSON fields as strings.
			return base.Ok(new
			{
				statusCode = 0,
				summaryJson = estimateResult.SummaryJson + "",
				detailJson = estimateResult.DetailsJson + ""
			});
		}

		/// <summary>
		/// Copies provider, name, connection string and mapping configs from the stored data source
		/// document. The Id comes from the query source, not from the document.
		/// </summary>
		private async Task<DataSourceInfo> GetDatasourceInfo(DataSetQuerySource ds, IExecuteSession documentSession)
		{
			try
			{
				GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument result = await documentSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(ds.Id, null);
				return new DataSourceInfo()
				{
					Id = ds.Id,
					Provider = result.Provider,
					Name = result.Name,
					ConnectionString = result.ConnectionString,
					MappingConfigs = result.MappingConfigs
				};
			}
			catch
			{
				// Any failure reading the data source document is passed on to the caller.
				throw;
			}
		}

		/// <summary>
		/// Builds the stream result synchronously and wraps it in a completed task. If building
		/// fails, the result set is disposed and the original exception is rethrown. A failure
		/// during disposal is only logged, so it never replaces the build error.
		/// </summary>
		private Task<ActionResult<StreamDataResult>> TransformResultSet(QueryResultModel resultSet)
		{
			ILogger<DatasetController> logger = this.logger;
			try
			{
				ActionResult<StreamDataResult> streamData = BuildStreamData(resultSet);
				if (streamData == null)
					throw new ArgumentNullException(nameof(streamData));
				return Task.FromResult(streamData);
			}
			catch (Exception)
			{
				try
				{
					resultSet.Dispose();
					resultSet = null;
				}
				catch (Exception ex)
				{
					logger.LogError(ex, "build StreamDataResult failed.");
				}
				throw;
			}
		}

		/// <summary>
		/// Returns either a name-to-values map or an error result, never both. A null or empty
		/// parameter list gives (null, null), so callers must read a null map as "no parameters".
		/// </summary>
		private (IReadOnlyDictionary<string, string[]>, ActionResult) ParseQueryParameters(DataEndpointQueryModel.DataSet model)
		{
			if (model.Parameters == null || !model.Parameters.Any())
				return (null, null);
			Dictionary<string, List<string>> parameters = new Dictionary<string, List<string>>();
			foreach (DataEndpointQueryModel.DataSet.Parameter parameter in model.Parameters)
			{
				// The leading '@' is stripped, so "@id" and "id" count as the same name and the
				// second one yields the 3301 duplicate error.
				string name = parameter.Name.TrimStart('@');
				string value = parameter.Value;
				if (parameters.ContainsKey(name))
					return (null, WrapResult(new
					{
						statusCode = 3301,
						target = name,
						message = "Duplicated query parameter names found."
					}));
				// Empty values are skipped before they are stored, so a later parameter with the
				// same name is not seen as a duplicate. For example, "@a" = "" followed by "a" =
				// "1" stores a = ["1"].
				if (string.IsNullOrEmpty(value))
					continue;
				// Each value must be JSON. "[\"1\",\"2\"]" gives ["1","2"] and "5" gives ["5"]. An
				// empty array or a JSON object stores nothing, and non-JSON text throws from the
				// deserializer.
				object parsed = JsonConvert.DeserializeObject(value);
				if (parsed is JArray array && array.Count > 0)
				{
					parameters[name] = new List<string>();
					foreach (JToken item in array)
						parameters[name].Add(item.Value<string>());
				}
				else if (parsed is JValue single)
				{
					parameters[name] = new List<string>() { single.Value<string>() };
				}
			}
			return (parameters.ToDictionary(p => p.Key, p => p.Value.ToArray()), null);
		}

		/// <summary>
		/// Returns 0 when the extraction request is valid, 3101 when the parent dataset has no
		/// command text, and 3102 otherwise. The parent and grandson queries are analyzed together
		/// against a fixed provider and column index service, so the grandson can resolve against
		/// its parent.
		/// </summary>
		private async Task<int> CheckExtractionValidness(BatchDatasetsDataExtractionRequest request)
		{
			string query = await GetDataSetCommandText(request.Parent);
			if (string.IsNullOrEmpty(query))
				return 3101;
			string analyzeResult = QueryService.AnalyzeDataQuery(new AnalysisQueryProviderOption()
			{
				Datasources = {
					Grapecity.Enterprise.Server.Dataset.Model.Extensions.EscastProvider
				},
				TableColumnIndexService = Grapecity.Enterprise.Server.Dataset.Model.Extensions.EscastTableColumnIndex,
				Datasets = {
					new AnalysisQueryProviderOption.Dataset()
					{
						ID = request.Parent,
						Content = query
					},
					new AnalysisQueryProviderOption.Dataset()
					{
						ID = request.Grandson,
						Content = request.Query.CommandText
					}
				}
			});
			IEnumerable<SingleDataLookUpInfo> enumerable = null;
			try
			{
				// A parse failure of the analysis output counts as an invalid request instead of
				// an error.
				enumerable = Grapecity.Enterprise.Server.Dataset.Model.Extensions.GetSingleSelects(analyzeResult);
			}
			catch
			{
				return 3102;
			}
			string sql = request.ToSql();
			// Every single-select the analyzer attributes to the grandson must match the request's
			// SQL under the dataset comparer. A ";" is appended because the analyzer's query lacks
			// the terminator that ToSql produces. If there are no such selects, this check passes.
			foreach (SingleDataLookUpInfo selectDataSourceInfo in enumerable.Where((SingleDataLookUpInfo c) => c.QueryId == request.Grandson))
			{
				if (!Grapecity.Enterprise.Data.DatasetManager.DataSetEqualityComparer.Instance.Equals(sql, selectDataSourceInfo.Query + ";"))
					return 3102;
			}
			// The request is valid only if at least one dynamic parameter names a field in the
			// query's Parameters or References, matched case-insensitively.
			if (request.DynamicParameters.Any(delegate (string param)
			{
				IEnumerable<DataSetField> allFields = request.Query.Parameters;
				if (allFields != null && allFields.Where(c => c.Name.Equals(param, StringComparison.InvariantCultureIgnoreCase)).Any())
					return true;
				IEnumerable<DataSetField> allFields2 = request.Query.References;
				return allFields2 != null && allFields2.Where(c => c.Name.Equals(param, StringComparison.InvariantCultureIgnoreCase)).Any();
			}))
				return 0;
			if (request.ReferenceParameters.Any(delegate (ReferenceParameter param)
			{
				// Reference parameters are matched as "$table.column" with double quotes escaped
				// by a backslash. For example, table orders and column id give "$orders.id".
				string refName = $@"${param.TableName.Replace("\"", "\\\"")}.{param.ColumnName.Replace("\"", "\\\"")}";
				IEnumerable<DataSetField> allFields = request.Query.Parameters;
				if (allFields != null && allFields.Where(c => c.Name.Equals(refName, StringComparison.InvariantCultureIgnoreCase)).Any())
					return true;
				IEnumerable<DataSetField> allFields2 = request.Query.References;
				return allFields2 != null && allFields2.Where(c => c.Name.Equals(refName, StringComparison.InvariantCultureIgnoreCase)).Any();
			}))
				return 0;
			return 3102;
		}

		/// <summary>
		/// Reads the dataset document synchronously in its own short-lived session and returns its
		/// command text.
		/// </summary>
		private async Task<string> GetDataSetCommandText(string documentId)
		{
			using IExecuteSession documentSession = this.CreateSession();
			string commandText = documentSession.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document, DataSetDocument>(documentId, null).Query.CommandText;
			return commandText;
		}

		/// <summary>
		/// Builds one audit callback, picks the tenants tied to the document, and runs a refresh
		/// task for each of them concurrently. It returns 202 when none report an error code. Task
		/// errors are turned into a RefreshTaskFailedException, which the outer catch logs and
		/// returns as a 417006 bad request with the exception text.
		/// </summary>
		[HttpPost("refresh/{id}"), AuditLog("datasetId", null), ProducesResponseType(202)]
		public async Task<IActionResult> Refresh(string id, [FromQuery] bool overwrite = true)
		{
			DatasetController modelInstance = this;
			using IExecuteSession session = this.CreateSession();
			try
			{
				// The envelope is read up front because the audit entry needs the document's title
				// and version.
				GrapeCity.Enterprise.Storage.Facade.Envelope<Grapecity.Enterprise.Server.Storage.Document> docEnv = session.GetEnvelope<Grapecity.Enterprise.Server.Storage.Document>(id);
				CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor = modelInstance.HttpContext.RequestServices.GetRequiredService<CorrelationId.Abstractions.ICorrelationContextAccessor>();
				IServiceProvider services = modelInstance.HttpContext.RequestServices;
				Grapecity.Enterprise.Server.Dataset.Tasks.IDatasetTaskManager taskMgr = modelInstance.HttpContext.RequestServices.GetRequiredService<Grapecity.Enterprise.Server.Dataset.Tasks.IDatasetTaskManager>();
				ITenantService tenantService = modelInstance.HttpContext.RequestServices.GetRequiredService<ITenantService>();
				IAuditLogService auditLogService = modelInstance.HttpContext.RequestServices.GetRequiredService<IAuditLogService>();
				string documentId = id;
				Action<string> audit = getAuditAction();
				// The select is deferred, so no task starts until ToArray in the next statement,
				// and then all tenants' tasks start together.
				IEnumerable<Task<(string, string, string)>> tasks = from tenant in await getTaskTenants()
																	select RunTask(services, taskMgr, session.CurrentUser, documentId, audit, overwrite, tenant);
				IEnumerable<(string tenant, string errorCode, string errorMessage)> taskErrors = await Task.WhenAll(tasks.ToArray());
				// RunTask turns every failure into a tuple, so WhenAll gives one result per tenant
				// and a failure shows as a non-empty error code.
				if (taskErrors.Any(((string tenant, string errorCode, string errorMessage) task) => !string.IsNullOrEmpty(task.errorCode)))
				{
					IEnumerable<(string tenant, string errorCode, string errorMessage)> enumerable = 
					from task in taskErrors
					where !string.IsNullOrEmpty(task.errorMessage)
					select task;
					// The first tuple of each tuple holds the tenant Name, so the
					// "default/platform" literal is compared with names. At most one message is
					// logged for that tenant and one for all other tenants.
					if (enumerable != null &&
						enumerable.Any(
							task =>
						task.tenant == "default/platform")) modelInstance.logger.LogError(enumerable.First(
							task => task.tenant == "default/platform").errorMessage);
					if (enumerable != null &&
						enumerable.Any(
							task => task.tenant != "default/platform")) modelInstance.logger.LogError(enumerable.First(
								task => task.tenant != "default/platform").errorMessage);
					// Only the error codes go into the exception. The full messages are only
					// logged.
					throw new Grapecity.Enterprise.Server.Dataset.Tasks.RefreshTaskFailedException(taskErrors.Where(task => !string.IsNullOrEmpty(task.errorCode)).Select(task => task.errorCode).ToList());
				}
				return modelInstance.Accepted();
				// An ACL key selects a tenant when it equals the tenant id or contains the id
				// followed by "$". For example, key "t1$editor" selects tenant "t1". Each ACL
				// entry adds its first matching tenant, so two entries for one tenant add it
				// twice.
				async Task<List<Grapecity.Enterprise.Server.Services.TenantBizModel>> getTaskTenants()
				{
					List<Grapecity.Enterprise.Server.Services.TenantBizModel> taskTenants = new List<Grapecity.Enterprise.Server.Services.TenantBizModel>();
					IEnumerable<Grapecity.Enterprise.Server.Services.TenantBizModel> allTenants = await tenantService.GetTenantsAsync();
					IReadOnlyDictionary<string, GrapeCity.Enterprise.Storage.Facade.Operations> acls = await session.GetAclEntriesAsync<Grapecity.Enterprise.Server.Storage.Document>(documentId);
					using (IEnumerator<KeyValuePair<string, GrapeCity.Enterprise.Storage.Facade.Operations>> enumerator = acls.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							KeyValuePair<string, GrapeCity.Enterprise.Storage.Facade.Operations> acl = enumerator.Current;
							Grapecity.Enterprise.Server.Services.TenantBizModel t = allTenants.FirstOrDefault((Grapecity.Enterprise.Server.Services.TenantBizModel b) => acl.Key == b.Id || acl.Key.Contains(b.Id + "$"));
							if (t != null)
							{
								taskTenants.Add(t);
							}
						}
					}
					Grapecity.Enterprise.Server.Services.TenantBizModel currentTenant = getCurrentTenant();
					if (currentTenant != null)
					{
						taskTenants.Add(currentTenant);
						// Deduplication by Id runs only in this branch. GroupBy keeps the first
						// occurrence, so a tenant found from an ACL wins over the claims-built
						// current tenant with the same id.
						taskTenants = taskTenants.GroupBy((Grapecity.Enterprise.Server.Services.TenantBizModel t) => t.Id).Select((IGrouping<string, Grapecity.Enterprise.Server.Services.TenantBizModel> g) => g.First()).ToList();
					}
					return taskTenants;
				}
				// Builds the caller's tenant from claims, or returns null when there is no
				// "tenant$id" claim. Every "tenant$" claim becomes a property with its prefix
				// removed, including id, name and path. Two "tenant$region" claims give property
				// "region" with Multivalued true and both values.
				Grapecity.Enterprise.Server.Services.TenantBizModel getCurrentTenant()
				{
					System.Collections.Generic.IEnumerable<System.Security.Claims.Claim> claims = modelInstance.User.Claims;
					if (claims != null && claims.Any() && claims.FirstOrDefault((System.Security.Claims.Claim c) => c.Type == "tenant$id")?.Value != null)
					{
						Grapecity.Enterprise.Server.Services.TenantBizModel t = new Grapecity.Enterprise.Server.Services.TenantBizModel()
						{
							Enabled = true,
							Id = claims.FirstOrDefault((System.Security.Claims.Claim c) => c.Type == "tenant$id").Value,
							Name = claims.FirstOrDefault((System.Security.Claims.Claim c) => c.Type == "tenant$name").Value,
							Props = claims.Where((System.Security.Claims.Claim c) => c.Type.StartsWith("tenant$")).GroupBy((System.Security.Claims.Claim c) => c.Type).Select((System.Linq.IGrouping<string, System.Security.Claims.Claim> g) => new Grapecity.Enterprise.Server.Services.TenantPropValueBizModel()
							{
								Name = g.Key.Substring("tenant$".Length),
								Multivalued = g.Count() > 1,
								Values = g.Select((System.Security.Claims.Claim gg) => gg.Value).ToList<string>()
							}).ToList<Grapecity.Enterprise.Server.Services.TenantPropValueBizModel>(),
							Path = claims.FirstOrDefault((System.Security.Claims.Claim c) => c.Type == "tenant$path").Value
						};
						return t;
					}
					return null;
				}
				// The request info is built once, with a default success description, and shared
				// by every call of the returned delegate. A description set by one call therefore
				// stays for later calls that pass an empty one.
				Action<string> getAuditAction()
				{
					string sourceJson = session.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document, DataSetDocument>(documentId, null).Query.CommandText;
					(RequestInfo, ClaimsPrincipal) obj = Grapecity.Enterprise.Server.Dataset.Utils.AuditLogImpl.BuildRequestInfoAndUser(modelInstance.HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, "Refresh", documentId, docEnv.Value.Title, "dataset", docEnv.Version.ToString(), sourceJson, null, "Document refreshed successfully");
					Grapecity.Enterprise.Server.Services.RequestInfo requestInfo = obj.Item1;
					ClaimsPrincipal user = obj.Item2;
					return delegate (string description)
					{
						if (!string.IsNullOrEmpty(description))
						{
							requestInfo.Description = description;
						}
						Grapecity.Enterprise.Server.Dataset.Utils.AuditLogImpl.AddDocumentAuditLogSync(auditLogService, requestInfo, user);
					};
				}
				// Static, so every input arrives through parameters instead of captured controller
				// state. It waits for the worker task with no cancellation, so an aborted request
				// does not stop the wait. A finished task gives no error, a task with an error
				// message key gives that key, and any other outcome or exception gives code
				// "417006".
				static async Task<(string, string, string)> RunTask(IServiceProvider services, Grapecity.Enterprise.Server.Dataset.Tasks.IDatasetTaskManager taskMgr, string user, string documentId, Action<string> audit, bool overwrite, Grapecity.Enterprise.Server.Services.TenantBizModel taskTenant)
				{
					try
					{
						Grapecity.Enterprise.Server.Dataset.Tasks.IDatasetTaskInfo taskInfo = await taskMgr.RunCotTaskInWorkerAsync(services, user, documentId, audit, true, taskTenant, overwrite);
						await taskMgr.WaitAsync(taskInfo.TaskId, CancellationToken.None);
						if (taskInfo.Status == Grapecity.Enterprise.Server.Dataset.Tasks.DatasetTaskStatus.Finished)
						{
							return (taskTenant.Name, null, null);
						}
						if (!string.IsNullOrEmpty(taskInfo.ErrorMessageKey))
						{
							return (taskTenant.Name, taskInfo.ErrorMessageKey, taskInfo.ExceptionFullMessage);
						}
						return (taskTenant.Name, "417006", taskInfo.ExceptionFullMessage);
					}
					catch (Exception ex)
					{
						return (taskTenant.Name, "417006", ex.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				modelInstance.logger.LogWarning(ex.ToString());
				return modelInstance.BadRequest(new
				{
					statusCode = 417006,
					message = ex.ToString()
				});
			}
		}

		/// <summary>
		/// Returns a non-paged result whose rows are read lazily, so the reader must stay open
		/// until the DataSet has been enumerated.
		/// </summary>
		private ActionResult<StreamDataResult> BuildStreamData(QueryResultModel resultSet) => (ActionResult<StreamDataResult>)new StreamDataResult()
		{
			IsPageData = false,
			DataSet = GetDataRows(resultSet.RawQueryResult.Reader, resultSet.RawQueryResult.FieldCount)
		};

		/// <summary>
		/// Each row is itself a lazy sequence over the reader's current record. Its values must be
		/// read before the outer sequence advances, or they come from a later record.
		/// </summary>
		private static IEnumerable<IEnumerable<object>> GetDataRows(IDataReader reader, int fieldCount)
		{
			return ReadRows();

			IEnumerable<IEnumerable<object>> ReadRows()
			{
				while (reader.Read())
					yield return ReadValues();
			}

			IEnumerable<object> ReadValues()
			{
				for (int i = 0; i < fieldCount; i++)
					yield return reader.GetValue(i);
			}
		}

		/// <summary>
		/// Gathers the entities reachable from a starting entity into Entities and records problems
		/// in Errors instead of throwing. LoadedScopes holds the ids already entered.
		/// </summary>
		private sealed class SemanticEntityCollector
		{
			public List<string> Errors = new List<string>();
			public HashSet<Entity> Entities = new HashSet<Entity>();
			public HashSet<Guid> LoadedScopes = new HashSet<Guid>();

			/// <summary>
			/// Compares against the Guid's default string form, for example
			/// "0f8fad5b-d9cb-469f-a165-70867728950e", so excluded ids must use that format to
			/// match.
			/// </summary>
			public static bool IsExcluded(Entity entity, string[] excludedIds) => excludedIds.Contains(entity.Id.ToString());

			/// <summary>
			/// Paths with fewer than two segments are ignored. Each segment, including the last, is
			/// resolved as a role from the current entity. The walk stops at the first missing role
			/// or related entity with one error, and keeps the entities it added before that point.
			/// </summary>
			public void LoadAttributePath(Entity baseEntity, string attrPath)
			{
				List<string> roleNames = SplitAttributePath(attrPath);
				if (roleNames.Count < 2)
					return;
				Entity current = baseEntity;
				foreach (string roleName in roleNames)
				{
					Role role = current.Roles.Find(roleName);
					if (role == null)
					{
						Errors.Add("Relation [" + roleName + "] not found");
						return;
					}
					Entity related = role.RelatedEntity;
					if (related == null)
					{
						Errors.Add("Related entity for [" + roleName + "] not found");
						return;
					}
					Entities.Add(related);
					current = related;
				}
			}

			/// <summary>
			/// Adds the related entity of every path item. An exception on one item, such as from a
			/// null role, is recorded as its message and the loop goes on with the next item.
			/// </summary>
			public void LoadAttributeReference(AttributeReference attrRef)
			{
				foreach (RolePathItem item in attrRef.Path)
				{
					try
					{
						Entities.Add(item.Role.RelatedEntity);
					}
					catch (Exception ex)
					{
						Errors.Add(ex.Message);
					}
				}
			}

			/// <summary>
			/// With withRelations set, related entities are entered with the flag cleared, so
			/// relations are followed only one level deep. Lookup base entities are entered with
			/// the caller's flag. An unknown lookup base id adds an error and the remaining
			/// parameters are still processed.
			/// </summary>
			public void LoadEntity(Entity entity, EntityCollection modelEntities, bool withRelations = false)
			{
				// The id is recorded in LoadedScopes on entry, so an entity whose relations or
				// lookups lead back to it is not entered again.
				if (!LoadedScopes.Add(entity.Id))
					return;
				Entities.Add(entity);
				entity.Roles?.ForEach(role =>
				{
					Entity related = role.RelatedEntity;
					if (withRelations)
						LoadEntity(related, modelEntities, false);
					else
						Entities.Add(related);
				});
				entity.DefaultAggregateAttributes?.ForEach(LoadAttributeReference);
				entity.DefaultDetailAttributes?.ForEach(LoadAttributeReference);
				entity.IdentifyingAttributes?.ForEach(LoadAttributeReference);
				entity.Parameters?.ForEach(parameter =>
				{
					LookupReference lookup = parameter.ValidValues?.LookupReference;
					if (lookup == null)
						return;
					Entity baseEntity = modelEntities.Find(lookup.BaseEntityId);
					if (baseEntity == null)
					{
						Errors.Add($"Base entity with id '{lookup.BaseEntityId}' not found");
					}
					else
					{
						LoadEntity(baseEntity, modelEntities, withRelations);
						AttributeReference reference = lookup.Reference;
						if (reference != null)
							LoadAttributeReference(reference);
					}
				});
				// The scope is already recorded on entry, so this add has no further effect.
				LoadedScopes.Add(entity.Id);
			}
		}
	}
}
