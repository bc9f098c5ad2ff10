/*
 * Serves the analysis controller's cache-mode HTTP actions. They list tables and views across
 * several data sources, preview an entity's rows from the model's MonetDB node, check that related
 * attributes share data types, and take and release a per-model edit lock. Each action validates
 * its request body first. It answers with a JSON ModelingApiResponse, using BuildResultOnException
 * for bad input or caught exceptions instead of setting an error status. The preview and lock
 * actions find the MonetDB node from the schema name that PatchSchemaName derives from the
 * document id. GetLock and Close work on the same lock store, keyed by model document id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
	public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
	{
		/// <summary>
		/// Lists tables and views of every data source in the request and returns them as one flat
		/// pair of lists.
		/// </summary>
		[HttpPost("/api/analysis/cachemode/tables")]
		[ProducesResponseType(typeof(ModelingApiResponse), 200)]
		public IActionResult ListMultiDsTableNames(
			[FromBody] ListMultipleDsTableNamesRequestViewModel viewModel,
			[FromServices] IDataSourceBridge datasourceBridge,
			[FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
			[FromServices] Storage.Facade.IStorageSession storageSession)
		{
			// An empty DataSourceInfos list is treated the same as a missing body.
			if (viewModel == null || viewModel.DataSourceInfos == null || viewModel.DataSourceInfos.Count == 0)
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}

			// ReviseDataSourceInfos runs before CheckDataSourceInfos, so the check sees the infos
			// as revision left them; either failing returns its own exception as the response.
			if (!ReviseDataSourceInfos(viewModel.DataSourceInfos, storageSession, out var tableMappings,
				    out var exception))
			{
				return Json(BuildResultOnException(exception));
			}

			if (!CheckDataSourceInfos(viewModel.DataSourceInfos, datasourceBridgeFactory, out exception))
			{
				return Json(BuildResultOnException(exception));
			}

			try
			{
				List<TableNameViewModel> tbls = new();
				List<ViewNameViewModel> views = new();

				foreach (var dataSourceInfo in viewModel.DataSourceInfos)
				{
					// The provider-specific utility builds each entry's Binding from schema and
					// table name.
					var dsUtil = datasourceBridgeFactory.GetUtility(dataSourceInfo.Provider);
					var tables = datasourceBridge.ListTables(dataSourceInfo.Provider, dataSourceInfo.ConnectionString);
					var v = datasourceBridge.ListViews(dataSourceInfo.Provider,
						dataSourceInfo.ConnectionString);
					// Select is lazy, so this lambda only runs during AddRange below. That keeps
					// it inside the try, and a missing TableName column is reported as
					// GetTablesFailed.
					var tbs = tables.Rows.Cast<System.Data.DataRow>().Select(dr =>
					{
						string tableName = dr["TableName"].ToString();
						// Providers whose lower-cased name is in PROVIDER_WITH_NO_SCHEMA get a
						// null schema, and their Binding is built with that null schema.
						string schemaName = Constants.PROVIDER_WITH_NO_SCHEMA.Contains(dataSourceInfo.Provider.ToLower()) ? null : dr["TableSchema"]?.ToString();

						return new TableNameViewModel
						{
							Table = tableName,
							Schema = schemaName,
							Binding = dsUtil.GetFullyQualifiedName(schemaName,
								tableName)
						};
					});
					var vs = v.Rows.Cast<System.Data.DataRow>().Select(dr =>
					{
						string tableName = dr["TableName"].ToString();
						string schemaName = Constants.PROVIDER_WITH_NO_SCHEMA.Contains(dataSourceInfo.Provider.ToLower()) ? null : dr["TableSchema"]?.ToString();

						return new ViewNameViewModel
						{
							Table = tableName,
							Schema = schemaName,
							Binding = dsUtil.GetFullyQualifiedName(schemaName,
								tableName)
						};
					});
					// Results of all data sources are appended in request order; entries do not
					// record their source, and duplicate names across sources are kept.
					tbls.AddRange(tbs);
					views.AddRange(vs);
				}

				var responseViewModel = new ListTableNamesResponseViewModel
				{
					Tables = tbls,
					Views = views
				};
				return Json(new ModelingApiResponse
				{
					Succeeded = true,
					Result = responseViewModel
				});
			}
			catch (Exception ex)
			{
				return Json(BuildResultOnException(AnalysisControllerException.GetTablesFailed(ex)));
			}
		}

		/// <summary>
		/// Releases the edit lock identified by model document id and lock number. Both are
		/// required, and the response reports whether ReleaseLock released it.
		/// </summary>
		[HttpPost("/api/analysis/cachemode/close")]
		[ProducesResponseType(typeof(ModelingApiResponse), 200)]
		public async Task<IActionResult> Close([FromBody] CloseRequestViewModel viewModel,
			[FromServices] IMonetDbClusterClient client,
			[FromServices] ILockStore lockStore)
		{
			if (viewModel == null)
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
				var released = await ReleaseLock(client, lockStore, modelDocId, lockNo);
				return Json(new ModelingApiResponse
				{
					Succeeded = true,
					Result = new CloseResponseViewModel
					{
						ReleaseLock = released
					}
				});
			}
			catch (Exception ex)
			{
				// Any failure while releasing is reported as CheckEditLockInCacheModeFailed.
				return Json(BuildResultOnException(AnalysisControllerException.CheckEditLockInCacheModeFailed(ex)));
			}
		}

		/// <summary>
		/// Previews rows of a cached entity by running SQL against the MonetDB node that holds the
		/// document's schema.
		/// </summary>
		[HttpPost("/api/analysis/cachemode/entity/preview")]
		[ProducesResponseType(typeof(ModelingApiResponse), 200)]
		public async Task<IActionResult> PreviewCacheModeEntityData(
			[FromBody] PreviewEntityDataViewModel viewModel,
			[FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
			[FromServices] IDataSourceBridge datasourceBridge,
			[FromServices] IGeneratePreviewSQLService generatePreviewSQLService,
			[FromServices] IMonetDbClusterClient monetDbClusterClient)
		{

			if (viewModel == null || string.IsNullOrEmpty(viewModel.DocumentId)
			    || viewModel.PreviewEntity == null
			    || viewModel.PreviewEntity.EntityBinding == null
			    || string.IsNullOrEmpty(viewModel.PreviewEntity.EntityBinding.Binding)
			    || viewModel.PreviewEntity.AttributeBindings == null
			    || viewModel.PreviewEntity.AttributeBindings.Length == 0
			    || viewModel.PreviewEntity.AttributeBindings.Any(p => string.IsNullOrEmpty(p.Binding)))
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}

			// Ids are required as well as Bindings because the unfiltered query below uses
			// attribute Ids as column names and the entity Id as table name.
			if (string.IsNullOrEmpty(viewModel.PreviewEntity.EntityBinding.Id) ||
			    viewModel.PreviewEntity.AttributeBindings.Any(p => string.IsNullOrEmpty(p.Id)))
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}
		
			// Local entities are rejected outright; only bound entities can be previewed here.
			if (viewModel.PreviewEntity.EntityBinding.BindingType ==
			    ViewModelEntityBindingType.LocalEntity)
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}
		
			var hasFilters = false;
			if (viewModel.Filters != null && viewModel.Filters.Length != 0)
			{
				// FilterValues must line up index by index with Filters, so their lengths must
				// match.
				if (viewModel.FilterValues == null || viewModel.FilterValues.Length != viewModel.Filters.Length)
				{
					return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
				}
				// Filters may only name attributes of the previewed entity, matched by Name. A
				// filter with SourceAttribute "Price" passes only if some attribute binding has
				// Name "Price".
				var nameHash = viewModel.PreviewEntity.AttributeBindings.Select(p => p.Name).ToHashSet();

				if (viewModel.Filters.Any(p => string.IsNullOrEmpty(p.SourceAttribute) ||
				                               !nameHash.Contains(p.SourceAttribute)))
				{
					return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
				}
		
				hasFilters = true;
			}
		
			// Whatever data source the client sent is overwritten, so the query always goes to
			// built-in MonetDB at the node found for the document's schema.
			viewModel.DataSourceInfo.Type = Analysis.Modeling.Abstractions.DataSourceType.BuiltinDataSource;
			viewModel.DataSourceInfo.Provider = "MonetDB";
			var node = await monetDbClusterClient.FindMonetDbNodeAsync(PatchSchemaName(viewModel.DocumentId), HttpContext.RequestAborted);
			viewModel.DataSourceInfo.ConnectionString = node.ConnectionString;

			try
			{
				IList<(string attributeName, object value, bool isLike)> parameters = null;
				string bindingSQL;
				// With filters, both the SQL and its parameter list come from the preview SQL
				// service; otherwise parameters stay null.
				if (hasFilters)
				{
					(bindingSQL, parameters) = generatePreviewSQLService.QueryCacheMode(viewModel);
				}
				else
				{
					var dsUtil = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
					var entityBinding = viewModel.PreviewEntity.EntityBinding;
					var attributes = viewModel.PreviewEntity.AttributeBindings;
					// Each column is selected by Id and aliased by Name. Attribute Id c1 with Name
					// Price yields the quoted c1 as quoted Price, read from the document schema's
					// table named by the entity Id.
					var cols = string.Join(", ",
						attributes.Select(p => dsUtil.QuoteName(p.Id) + " as " + dsUtil.QuoteName(p.Name)));
					bindingSQL = "select " + cols + " from " +
					             dsUtil.GetFullyQualifiedName(PatchSchemaName(viewModel.DocumentId),
						             viewModel.PreviewEntity.EntityBinding.Id);
				}

				// RowLimit from the request is passed straight through to the bridge.
				var resultData = datasourceBridge.PreviewBySQL(viewModel.DataSourceInfo.Provider,
					viewModel.DataSourceInfo.ConnectionString, bindingSQL, viewModel.RowLimit, true, parameters);
				// Builds one marker value per attribute, in AttributeBindings order, which
				// TransferDefaultValueToNull uses to turn those stored values back into null.
				// ToArray runs this immediately, so an unlisted data type throws
				// InvalidOperationException here and is reported as PreviewEntityFailed.
				var monetDBNullMarkers = Enumerable.Range(0, viewModel.PreviewEntity.AttributeBindings.Length)
					.Select(i =>
					{
						switch (viewModel.PreviewEntity.AttributeBindings[i].DataType)
						{
							case ViewModelAttributeLogicalDataType.Number:
								return (object) double.MinValue;
							case ViewModelAttributeLogicalDataType.Boolean:
								return (object) "2";
							case ViewModelAttributeLogicalDataType.Text:
							case ViewModelAttributeLogicalDataType.Binary:
							case ViewModelAttributeLogicalDataType.GUID:
								return (object) "\u000C";
							case ViewModelAttributeLogicalDataType.Date:
							case ViewModelAttributeLogicalDataType.DateTime:
								return (object) DateTime.MinValue;
							default:
								throw new InvalidOperationException();
						}
					})
					.ToArray();

				// Flags which columns are Boolean, index-aligned with the markers above, so
				// boolean values are handled separately when nulls are restored.
				var monetIsBooleanMarkers = Enumerable.Range(0, viewModel.PreviewEntity.AttributeBindings.Length)
					.Select(i =>
					{
						switch (viewModel.PreviewEntity.AttributeBindings[i].DataType)
						{
							case ViewModelAttributeLogicalDataType.Boolean:
								return true;
							default:
								return false;
						}
					})
					.ToArray();

				// The result is an anonymous object with column names and the converted rows.
				var apiResponse = new ModelingApiResponse
				{
					Succeeded = true,
					Result = new
					{
						columns = resultData.Columns.Select(p => p.Name),
						rows = TransferDefaultValueToNull(resultData.Rows, monetDBNullMarkers, monetIsBooleanMarkers)
					}
				};
				return Json(apiResponse);
			}
			catch (Exception ex)
			{
				return Json(BuildResultOnException(AnalysisControllerException.PreviewEntityFailed(ex)));
			}
		}

		/// <summary>
		/// Tries to take the exclusive cache-mode lock on the model's schema and records it in the
		/// lock store.
		/// </summary>
		[HttpGet("/api/analysis/cachemode/lock/{modelDocId}")]
		[ProducesResponseType(typeof(ModelingApiResponse), 200)]
		public async Task<IActionResult> GetLock(
			string modelDocId,
			[FromServices] IMonetDbClusterClient monetDbClusterClient, 
			[FromServices] ILockService lockService,
			[FromServices] ILockStore lockStore)
		{
			if (string.IsNullOrEmpty(modelDocId))
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}

			try
			{
				var schemaName = PatchSchemaName(modelDocId);
				var node =
					await monetDbClusterClient.FindMonetDbNodeAsync(schemaName, HttpContext.RequestAborted);
				// A zero timeout means no waiting: if the lock is held elsewhere, LockTaken is
				// false at once. The lock expires after twice LockStore.LockDefaultTimeout.
				var result = await monetDbClusterClient.TryGetExclusiveLock(schemaName, node,
					timeout: TimeSpan.Zero, expireTime: LockStore.LockDefaultTimeout * 2d,
					token: HttpContext.RequestAborted);
				if (result.LockTaken)
				{
					// A service already stored for this model is reused in place of the injected
					// one. The new lock number is then registered on whichever service is kept.
					var exist = lockStore.TryGetService(modelDocId, out var oldService);
					if (exist)
					{
						lockService = oldService;
					}
					lockService.RegisterLockInfo(modelDocId, result.LockNo);
					lockService.Logger?.LogTrace(
						"User {@userInfo} get the lock {@lockNo} applied on model {modelDocId}",
						lockService.UserInfo, lockService.LockNo, lockService.ModelDocId);
					// A new service is added to the store; an existing one has its expiry
					// refreshed and is stored again.
					if (!exist)
					{
						lockStore.AddService(modelDocId, lockService);
					}
					else
					{
						lockStore.RefreshExpire(modelDocId);
						lockStore.RefreshService(modelDocId, lockService);
					}
					var apiResponse = new ModelingApiResponse
					{
						Succeeded = true,
						Result = new
						{
							lockNo = result.LockNo
						}
					};
					return Json(apiResponse);
				}

				// Failing to take the lock is reported as GetEditLockInCacheModeFailed with no
				// inner exception.
				return Json(
					BuildResultOnException(
						AnalysisControllerException.GetEditLockInCacheModeFailed(null as Exception)));
			}
			catch (Exception ex)
			{
				return Json(BuildResultOnException(AnalysisControllerException.GetEditLockInCacheModeFailed(ex)));
			}
		}
	
		/// <summary>
		/// Checks that each source attribute in a relation has the same data type as its paired
		/// target attribute.
		/// </summary>
		[HttpPost("/api/analysis/cachemode/relation/validate")]
		[ProducesResponseType(typeof(ModelingApiResponse), 200)]
		public IActionResult ValidateCacheModeRelation(
			[FromBody] ValidateRelationRequestViewModel viewModel,
			[FromServices] IDataSourceBridge datasourceBridge,
			[FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
			[FromServices] Grapecity.Enterprise.MonetDb.Cluster.Client.IMonetDbClusterClient monetDbClusterClient)
		{
			if (viewModel == null || string.IsNullOrEmpty(viewModel.DocumentId)
			                      || viewModel.SourceEntity == null
			                      || string.IsNullOrEmpty(viewModel.SourceEntity.Binding)
			                      || viewModel.SourceEntity.Attributes == null
			                      || viewModel.TargetEntity == null
			                      || string.IsNullOrEmpty(viewModel.TargetEntity.Binding)
			                      || viewModel.TargetEntity.Attributes == null)
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}
		
		
			// Source and target attributes are paired by position, so both lists must be non-empty
			// and equally long.
			if (viewModel.Relation == null
			    || viewModel.Relation.SourceAttributes == null || viewModel.Relation.SourceAttributes.Count == 0
			    || viewModel.Relation.TargetAttributes == null || viewModel.Relation.TargetAttributes.Count == 0
			    || viewModel.Relation.SourceAttributes.Count != viewModel.Relation.TargetAttributes.Count)
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}

			// Each relation attribute id is looked up by Id in its entity's attributes. An id that
			// matches none gives null, and the request is rejected as a bad body.
			var srcattrs = viewModel.Relation.SourceAttributes.Select(p =>
				viewModel.SourceEntity.Attributes.FirstOrDefault(attr => p == attr.Id)).ToArray();
			var tgtattrs = viewModel.Relation.TargetAttributes.Select(p =>
				viewModel.TargetEntity.Attributes.FirstOrDefault(attr => p == attr.Id)).ToArray();
			if (srcattrs.Any(p => p == null) || tgtattrs.Any(p => p == null))
			{
				return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
			}

			try
			{
				// Pairs are compared in order, and the first mismatch throws error 98033 with both
				// names and types. That exception is returned as is by the first catch, while any
				// other exception is wrapped as ValidateRelationFailed.
				for (int i = 0; i < srcattrs.Length; i++)
				{
					if (srcattrs[i].DataType != tgtattrs[i].DataType)
					{
						throw new AnalysisControllerException(98033, 
							new Dictionary<string, string>
						{
							{"sourceAttribute", srcattrs[i].Name},
							{"targetAttribute", tgtattrs[i].Name},
							{"sourceDataType", srcattrs[i].DataType.ToString()},
							{"targetDataType", tgtattrs[i].DataType.ToString()}
						});
					}
				}

				return Json(new ModelingApiResponse
				{
					Succeeded = true
				});
			}
			catch (AnalysisControllerException ace)
			{
				return Json(BuildResultOnException(ace));
			}
			catch (Exception ex)
			{
				return Json(BuildResultOnException(AnalysisControllerException.ValidateRelationFailed(ex)));
			}
		}
	}
}
