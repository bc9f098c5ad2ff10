/*
 * Manages data-monitoring entities held in a storage session: create, update, delete, enable,
 * disable, rename and list, plus running a monitoring query. Create and update write the entity's
 * name, description and flags into the stored record and the full request settings into an
 * uploaded attachment. They also keep a scheduled task in step through DataMonitoringTaskService
 * before committing with ApplyChangesAsync and writing an audit entry. Read methods take runtime
 * status from a cache service, or fall back to "Running"/"Disabled" from the Enabled flag when
 * nothing is cached. QueryData finds the analysis model type from the source document, picks an
 * analyzer factory from the scoped service provider, and returns one value from the analysis
 * result.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.DataMonitoring.Exceptions;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Server.DataMonitoring.Utils;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Services
{
    /// <summary>
    /// Holds no per-request state: the readonly fields are set once in the constructor, and every
    /// public method works inside the storage or execute session passed to it.
    /// </summary>
    public class DataMonitoringService : IDataMonitoringService
    {
        /// <summary>
        /// Kinds of source an analysis can run against; DetectAnalysisModelTypeAsync picks one from
        /// a document's type and extension, and ChooseDataAnalyzer maps it to an analyzer factory.
        /// </summary>
        private enum AnalysisModelType
        {
            COT,            // cdst
            StreamDataset,  // sdst
            PushDataset,    // pdst
            AnalyticModel   // modelx
        }

        private readonly ILogger _logger;
        /// <summary>
        /// Used only in ChooseDataAnalyzer to resolve analyzer factories; the task and audit calls
        /// use storageSession.Services instead.
        /// </summary>
        private readonly IServiceProvider _scopedServices;
        /// <summary>
        /// Read only in QueryData, where the "ProductEdition" value is used as a culture name.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly DataMonitoringTaskService _dataMonitoringTaskService;
        /// <summary>
        /// Holds runtime status per monitoring id; entries are removed on delete and disable and
        /// read when building status for callers.
        /// </summary>
        private readonly ICacheStoreService _cacheStoreService;

        public DataMonitoringService(IServiceProvider scopedServices, IConfiguration configuration, ILoggerFactory loggerFactory, DataMonitoringTaskService dataMonitoringTaskService, ICacheStoreService cacheStoreService)
        {
            _scopedServices = scopedServices;
            _configuration = configuration;
            _logger = loggerFactory?.CreateLogger<DataMonitoringService>();
            _dataMonitoringTaskService = dataMonitoringTaskService;
            _cacheStoreService = cacheStoreService;
        }

        /// <summary>
        /// 新增数据监控
        /// </summary>
        /// <returns></returns>
        public async Task AddDataMonitoring(IStorageSession storageSession, DataMonitoringRequestModel dataMonitoringModel)
        {
            // The attachment is uploaded first because AddAsync needs its name to link it to the
            // new record; update writes the same SchemaVersion.
            var dataMonitoringInfo = new DataMonitoringInfo(dataMonitoringModel) { SchemaVersion = "1" };
            var attachmentName = await storageSession.UploadAttachmentAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring, DataMonitoringInfo>(dataMonitoringInfo);

            // GetFriendlyName turns the "$local_admin" name into "admin", so that account is
            // stored as "admin" for both creator and modifier.
            var currentUserName = GetFriendlyName(storageSession);
            var addModel = new GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring
            {
                Name = dataMonitoringModel.Name,
                Description = dataMonitoringModel.Description,
                DashboardId = dataMonitoringModel.DashboardId,
                Enabled = true,
                // The stored entity requires a status; a new monitoring starts running.
                Status = "Running",
                CreatorName = currentUserName,
                ModifierName = currentUserName
            };

            // The returned envelope carries the Id that the permission grant, the task and the
            // audit entry all use.
            var dataMonitoringEnvelope = await storageSession.AddAsync(addModel, attachmentName);

            // Runs before ApplyChangesAsync, so the org admin role grants are made within the same
            // session as the add.
            OnDataMonitoringInserted(storageSession, dataMonitoringEnvelope);

            var svcProvider = storageSession.Services;
            // The task gets the settings object already in memory rather than re-reading the
            // attachment; if this call throws, ApplyChangesAsync is not reached.
            await _dataMonitoringTaskService.CreateDataMonitoringTaskAsync(svcProvider, dataMonitoringEnvelope.Id, dataMonitoringEnvelope.Value.Name, dataMonitoringEnvelope.Value.DashboardId, dataMonitoringInfo);

            await storageSession.ApplyChangesAsync();
            // Written only after the commit, so a failed save leaves no "created" audit entry.
            AuditLogImpl.AddAuditLog(svcProvider, "Create", dataMonitoringEnvelope.Id, dataMonitoringEnvelope.Value.Name, $"Data Monitoring created sucessfully");
        }

        /// <summary>
        /// 删除数据监控
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="idList"></param>
        /// <returns></returns>
        public async Task DeleteDataMonitoring(IStorageSession storageSession, List<string> idList)
        {
            var dataMonitoringList = await storageSession.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(idList);

            var svcProvider = storageSession.Services;
            foreach (var dataMonitoring in dataMonitoringList)
            {
                // Each entity is deleted, its scheduled task removed and its cached status
                // dropped, so status reads do not return values for a removed monitoring.
                var dataMonitoringEnvelope = await storageSession.DeleteAsync(dataMonitoring);
                await _dataMonitoringTaskService.DeleteDataMonitoringTaskAsync(svcProvider, dataMonitoringEnvelope.Id, dataMonitoringEnvelope.Value.Name);
                _cacheStoreService.RemoveDataMonitoringInfo(dataMonitoring.Id);
            }

            // One commit covers the whole batch of deletes.
            await storageSession.ApplyChangesAsync();

            // Audit entries come after the commit and use the names from the fetched list, since
            // the entities are gone from storage by then.
            foreach (var dataMonitoring in dataMonitoringList)
            {
                AuditLogImpl.AddAuditLog(svcProvider, "Delete", dataMonitoring.Id, dataMonitoring.Value.Name, $"Data Monitoring deleted sucessfully");
            }
        }

        /// <summary>
        /// 更新数据监控
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <param name="dataMonitoringModel"></param>
        /// <returns></returns>
        /// <exception cref="EntityNotFoundException"></exception>
        public async Task UpdateDataMonitoring(IStorageSession storageSession, string id, DataMonitoringRequestModel dataMonitoringModel)
        {
            var dataMonitoring = await storageSession.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(id);

            if (dataMonitoring == null)
            {
                throw new EntityNotFoundException(id, typeof(GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring));
            }

            // Update DataMonitoring Info
            var dataMonitoringInfo = new DataMonitoringInfo(dataMonitoringModel) { SchemaVersion = "1" };
            // Each update uploads a new attachment with the full request settings rather than
            // patching the old one.
            var attachmentName = await storageSession.UploadAttachmentAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring, DataMonitoringInfo>(dataMonitoringInfo);

            // Only name and description are taken from the request; DashboardId and Enabled keep
            // their stored values, and the task below gets the stored DashboardId.
            dataMonitoring.Value.Name = dataMonitoringModel.Name;
            dataMonitoring.Value.Description = dataMonitoringModel.Description;
            dataMonitoring.Value.ModifierName = GetFriendlyName(storageSession);

            // Passing the new attachment name links the record to the attachment just uploaded.
            var dataMonitoringEnvelope = await storageSession.UpdateAsync(id, dataMonitoring.Value, attachmentName);

            var svcProvider = storageSession.Services;
            // The task is rebuilt from the new settings before the commit, so a failure here stops
            // the record update from being applied.
            await _dataMonitoringTaskService.UpdateDataMonitoringTaskAsync(svcProvider, dataMonitoringEnvelope.Id, dataMonitoringEnvelope.Value.Name, dataMonitoringEnvelope.Value.DashboardId, dataMonitoringInfo);

            await storageSession.ApplyChangesAsync();
            AuditLogImpl.AddAuditLog(svcProvider, "Update", dataMonitoring.Id, dataMonitoring.Value.Name, $"Data Monitoring updated sucessfully");
        }

        /// <summary>
        /// 启用数据监控
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="idList"></param>
        /// <returns></returns>
        public async Task EnableDataMonitoring(IStorageSession storageSession, List<string> idList)
        {
            var dataMonitoringFetchList = await storageSession.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(idList);

            // Keyed by Id for the lookups below; if the fetch returned the same id twice,
            // ToDictionary throws.
            var map = dataMonitoringFetchList.ToDictionary(key => key.Id, value => value);

            var needEnabledDic = new Dictionary<string, string>();

            var friendlyName = GetFriendlyName(storageSession);

            foreach (var id in map.Keys)
            {
                var dataMonitoring = map[id]?.Value;
                // Only disabled entities change. Already-enabled ones are skipped, so they get no
                // update, no audit entry and no new task.
                if (!dataMonitoring.Enabled)
                {
                    dataMonitoring.Enabled = true;
                    dataMonitoring.ModifierName = friendlyName;

                    var dataMonitoringEnvelope = await storageSession.UpdateAsync(id, dataMonitoring);
                    needEnabledDic.Add(id, dataMonitoringEnvelope.Value.Name);
                }
            }

            // The commit is skipped when nothing changed, for example when every id was already
            // enabled.
            if (needEnabledDic.Count > 0)
            {
                await storageSession.ApplyChangesAsync();
            }

            var svcProvider = storageSession.Services;

            // Example: ids [a, b] with a enabled and b disabled updates only b, commits, then
            // audits b and creates its task. Task creation runs after the commit, unlike disable,
            // where task deletion comes first.
            foreach (var (id, name) in needEnabledDic)
            {
                AuditLogImpl.AddAuditLog(svcProvider, "Update", id, name, $"Data Monitoring enabled sucessfully");

                // The settings come from the attachment saved by the last add or update, since
                // disable removed the task that held them.
                var dataMonitoringInfo = await storageSession.GetAttachmentContentAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring, DataMonitoringInfo>(id);
                await _dataMonitoringTaskService.CreateDataMonitoringTaskAsync(svcProvider, id, name, map[id]?.Value.DashboardId, dataMonitoringInfo);
            }
        }

        /// <summary>
        /// 禁用数据监控
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="idList"></param>
        /// <returns></returns>
        public async Task DisableDataMonitoring(IStorageSession storageSession, List<string> idList, bool isRevokeViewPermission = false)
        {
            var dataMonitoringFetchList = await storageSession.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(idList);

            var map = dataMonitoringFetchList.ToDictionary(key => key.Id, value => value);

            var needDisabledDic = new Dictionary<string, string>();

            var friendlyName = GetFriendlyName(storageSession);
            foreach (var id in map.Keys)
            {
                var dataMonitoring = map[id]?.Value;
                // Only enabled entities change; disabled ones are left out of the task removal and
                // the audit entries.
                if (dataMonitoring.Enabled)
                {
                    dataMonitoring.Enabled = false;
                    dataMonitoring.ModifierName = friendlyName;

                    var dataMonitoringEnvelope = await storageSession.UpdateAsync(id, dataMonitoring);
                    needDisabledDic.Add(dataMonitoringEnvelope.Id, dataMonitoringEnvelope.Value.Name);
                }
            }

            var svcProvider = storageSession.Services;
            // Tasks are deleted and cached status removed before the commit, so a failure here
            // leaves the Enabled flags unsaved.
            foreach (var (id, name) in needDisabledDic)
            {
                // isRevokeViewPermission is passed through to task deletion unchanged.
                await _dataMonitoringTaskService.DeleteDataMonitoringTaskAsync(svcProvider, id, name, isRevokeViewPermission);
                _cacheStoreService.RemoveDataMonitoringInfo(id);
            }

            if (needDisabledDic.Count > 0)
            {
                await storageSession.ApplyChangesAsync();
            }

            // When isRevokeViewPermission is true, no audit entry is written for the disabled
            // entities.
            if (!isRevokeViewPermission)
            {
                foreach (var (id, name) in needDisabledDic)
                {
                    AuditLogImpl.AddAuditLog(svcProvider, "Update", id, name, $"Data Monitoring diabled sucessfully");
                }
            }
        }

        /// <summary>
        /// 更新数据监控名字
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        /// <exception cref="EntityNotFoundException"></exception>
        public async Task Rename(IStorageSession storageSession, string id, string newName)
        {
            var dataMonitoring = await storageSession.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(id);
            if (dataMonitoring == null)
            {
                throw new EntityNotFoundException(id, typeof(GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring));
            }
            // The old name is kept for the audit message, since the value is overwritten on the
            // next line.
            var oldName = dataMonitoring.Value.Name;
            dataMonitoring.Value.Name = newName;
            dataMonitoring.Value.ModifierName = GetFriendlyName(storageSession);
            // This overload takes the envelope alone, so the attachment link and its settings stay
            // as they are.
            await storageSession.UpdateAsync(dataMonitoring);

            await storageSession.ApplyChangesAsync();

            // Example: renaming "Sales" to "Revenue" logs "Data Monitoring name is changed from
            // Sales to Revenue".
            AuditLogImpl.AddAuditLog(storageSession.Services, "Rename", id, newName, $"Data Monitoring name is changed from {oldName} to {newName}");
        }

        /// <summary>
        /// 更新数据监控的描述
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <param name="newDescription"></param>
        /// <returns></returns>
        /// <exception cref="EntityNotFoundException"></exception>
        public async Task UpdateDescription(IStorageSession storageSession, string id, string newDescription)
        {
            var dataMonitoring = await storageSession.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(id);
            if (dataMonitoring == null)
            {
                throw new EntityNotFoundException(id, typeof(GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring));
            }

            // Unlike Rename, no audit entry is written for a description change.
            dataMonitoring.Value.Description = newDescription;
            dataMonitoring.Value.ModifierName = GetFriendlyName(storageSession);
            await storageSession.UpdateAsync(dataMonitoring);

            await storageSession.ApplyChangesAsync();
        }

        /// <summary>
        /// 通过id获取数据监控详情
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="EntityNotFoundException"></exception>
        public async Task<DataMonitoringDetailModel> GetDataMonitoringDetail(IStorageSession storageSession, string id)
        {
            var dataMonitoring = await storageSession.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(id);

            if (dataMonitoring == null)
            {
                throw new EntityNotFoundException(id, typeof(GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring));
            }

            // Detail merges record fields (name, dashboard, Enabled) with the attachment's query,
            // condition, notification and execution-plan settings.
            var dataMonitoringInfo = await storageSession.GetAttachmentContentAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring, DataMonitoringInfo>(id);

            var dataMonitoringDetailModel = new DataMonitoringDetailModel
            {
                Id = dataMonitoring.Id,
                Name = dataMonitoring.Value.Name,
                Description = dataMonitoring.Value.Description,
                DashboardId = dataMonitoring.Value.DashboardId,
                Enable = dataMonitoring.Value.Enabled,
                Query = dataMonitoringInfo.Query,
                Condition = dataMonitoringInfo.Condition,
                Notifications = dataMonitoringInfo.Notifications,
                NotificationStrategy = dataMonitoringInfo.NotificationStrategy,
                ExecutionPlan = dataMonitoringInfo.ExecutionPlan
            };

            return dataMonitoringDetailModel;
        }

        /// <summary>
        /// 通过id获取数据监控详情
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="EntityNotFoundException"></exception>
        public async Task<DataMonitoringInfoModel> GetDataMonitoringInfo(IStorageSession storageSession, string id)
        {
            var dataMonitoring = await storageSession.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(id);

            if (dataMonitoring == null)
            {
                throw new EntityNotFoundException(id, typeof(GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring));
            }

            var dataMonitoringInfo = await storageSession.GetAttachmentContentAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring, DataMonitoringInfo>(id);
            // May return null when no status is cached for this id; both branches below handle
            // that case.
            var cacheModel = _cacheStoreService.GetDataMonitoringInfo(id);

            var dataMonitoringInfoModel = new DataMonitoringInfoModel
            {
                Id = dataMonitoring.Id,
                Name = dataMonitoring.Value.Name,
                DashboardId = dataMonitoring.Value.DashboardId,
                Description = dataMonitoring.Value.Description,
                Modified = dataMonitoring.Modified,
                ModifiedBy = DbUser.MakeFakeUser(dataMonitoring.ModifiedBy, dataMonitoring.Value.ModifierName),
                Created = dataMonitoring.Created,
                CreatedBy = DbUser.MakeFakeUser(dataMonitoring.CreatedBy, dataMonitoring.Value.CreatorName),
                ExecutionPlanEndDate = dataMonitoringInfo?.ExecutionPlan?.EndDate
            };
            if (cacheModel != null)
            {
                dataMonitoringInfoModel.StatusInfo = new DataMonitoringStatusInfoModel
                {
                    Status = dataMonitoring.Value.Enabled ? cacheModel.Status : "Disabled",
                    AlarmStatus = cacheModel.AlarmStatus,
                    ExecutionTime = cacheModel.ExecutionTime,
                    LastAlarmTime = cacheModel.LastAlarmTime,
                    LastAlarmValue = cacheModel.LastAlarmValue,
                    LastAlarmContent = cacheModel.LastAlarmContent,
                    LastErrorTime = cacheModel.LastError?.LastErrorTime,
                    LastErrorMessage = cacheModel.LastError?.LastErrorMessage,
                    LastErrorCode = cacheModel.LastError?.LastErrorCode
                };
            }
            else
            {
                // With nothing cached, only the status is filled, taken from the Enabled flag;
                // alarm and error fields stay unset.
                dataMonitoringInfoModel.StatusInfo = new DataMonitoringStatusInfoModel
                {
                    Status = dataMonitoring.Value.Enabled ? "Running" : "Disabled"
                };
            }

            return dataMonitoringInfoModel;
        }

        /// <summary>
        /// 数据监控列表
        /// </summary>
        /// <param name="storageSession"></param>
        /// <returns></returns>
        public async Task<List<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>>> GetDataMonitoringList(IStorageSession storageSession, string orderby, int limit, int offset)
        {
            // The identity Select keeps an IQueryable, so sorting and paging are added to the
            // query and run only at ToList.
            var result = storageSession.Query<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>().Select(dataMonitoring => dataMonitoring);

            if (!string.IsNullOrWhiteSpace(orderby))
            {
                // Appends descending creation time as the last sort key unless the text already
                // mentions "created". Example: "name" becomes "name,-created", sorting by name and
                // then newest first.
                if (!orderby.Contains("created"))
                {
                    orderby = string.Join(',', orderby, "-created");
                }
                result = OrderDataMonitoring(orderby, storageSession, result);
            }

            // A negative offset or limit turns off Skip or Take. Offset 0 skips nothing; limit 0
            // returns an empty list.
            if (offset > -1)
            {
                result = result.Skip(offset);
            }

            // Without an orderby, no explicit order is applied before Skip and Take.
            if (limit > -1)
            {
                result = result.Take(limit);
            }

            return result.ToList();
        }

        /// <summary>
        /// 获取数据监控列表（仅包括管理界面需要的部分，详细信息需要通过其它接口获取）
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="orderby"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public async Task<List<DataMonitoringListModel>> GetDataMonitoringModelList(IStorageSession storageSession, string orderby, int limit, int offset)
        {
            var modelList = new List<DataMonitoringListModel>();

            var envelopeList = await GetDataMonitoringList(storageSession, orderby, limit, offset);
            // One cache lookup covers every id on the page instead of one call per entity.
            var dataMonitoringCacheDic = _cacheStoreService.GetDataMonitoringInfosMap(envelopeList.Select(d => d.Id).ToList());
            foreach (var envelope in envelopeList)
            {
                // Leaves cacheModel null when the id has no cached entry.
                dataMonitoringCacheDic.TryGetValue(envelope.Id, out DataMonitoringCacheModel cacheModel);

                var model = new DataMonitoringListModel
                {
                    Id = envelope.Id,
                    Name = envelope.Value.Name,
                    DashboardId = envelope.Value.DashboardId,
                    Description = envelope.Value.Description,
                };

                if (cacheModel != null)
                {
                    // The list view carries a smaller status model than GetDataMonitoringInfo,
                    // without the alarm value, alarm content and error message or code.
                    model.StatusInfo = new DataMonitoringStatusInfoBaseModel
                    {
                        Status = envelope.Value.Enabled ? cacheModel.Status : "Disabled",
                        AlarmStatus = cacheModel.AlarmStatus,
                        ExecutionTime = cacheModel.ExecutionTime,
                        LastAlarmTime = cacheModel.LastAlarmTime,
                        LastErrorTime = cacheModel.LastError?.LastErrorTime,
                    };

                }
                else
                {
                    model.StatusInfo = new DataMonitoringStatusInfoBaseModel
                    {
                        Status = envelope.Value.Enabled ? "Running" : "Disabled"
                    };
                }

                modelList.Add(model);
            }

            return modelList;
        }

        /// <summary>
        /// 数据监控数量
        /// </summary>
        /// <param name="storageSession"></param>
        /// <returns></returns>
        public async Task<int> GetDataMonitoringCount(IStorageSession storageSession)
        {
            // Counts every entity the session query returns, with no paging or sorting.
            return storageSession.Query<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>().Count();
        }

        /// <summary>
        /// 获取数据监控的查询结果
        /// </summary>
        /// <param name="queryInfo"></param>
        /// <param name="executeSession"></param>
        /// <returns></returns>
        /// <exception cref="DataMonitoringException"></exception>
        public async Task<object> QueryData(string dashboardId, QueryInfo queryInfo, IExecuteSession executeSession, IEnumerable<Claim> claims, string? accessToken)
        {
            _logger.LogDebug("Start query data, query info: {@queryInfo}", queryInfo);

            #region deserialize query aggregation
            List<GrapeCity.Enterprise.AnalysisService.Facade.AggregationModel> models;
            try
            {
                // A deserialization failure is logged and rethrown unchanged.
                models = GrapeCity.Enterprise.AnalysisService.Facade.AggregationModel.FromJsons(queryInfo.AggregateModels);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "AggregationModel.FromJson failed.");
                throw;
            }
            #endregion

            #region create analysis parameter

            // The configured value is passed to CultureInfo as a culture name, and only its first
            // day of week is used. CultureInfo throws for a null or unknown name.
            var culture = _configuration["ProductEdition"];
            var weekType = GetWeekType(new CultureInfo(culture));

            // A new SessionId is generated for every call.
            var extensionInfo = new Dictionary<string, object>
            {
                { "WeekType", weekType },
                { "SessionId", Guid.NewGuid().ToString() },
                { "ValidateIntegrity", true }
            };

            #endregion

            #region analyze

            // Throws when the document is missing or its type and extension match none of the
            // supported kinds.
            var analysisModelType = await DetectAnalysisModelTypeAsync(queryInfo.DocumentId, executeSession);

            var analyzer = ChooseDataAnalyzer(analysisModelType, claims, accessToken);

            try
            {
                // Only the first aggregation model is analyzed; First throws if the JSON yields
                // none.
                var analysisResult = await analyzer.Analyze(dashboardId, queryInfo.DocumentId, models.First(), extensionInfo);
                var firstModelId = analysisResult.GetModelIdList().First();
                var dataResult = analysisResult.GetResultData(firstModelId);

                // Takes the last column of the first model's result. Example: a three-column
                // result reads column index 2.
                var lastCol = analysisResult.GetResultData(firstModelId).GetColumnData(dataResult.ColumnCount - 1);
                // An empty column raises the query-data-is-null error with the dashboard id. The
                // catch below also logs it as an analyze error and rethrows it.
                if (lastCol.Count == 0)
                {
                    _logger.LogError("The query data is null. query info: {@queryInfo}", queryInfo);
                    throw DataMonitoringException.BuildQueryDataIsNull(new Dictionary<string, string> { { "id", dashboardId } });
                }

                // Returns only row 0 of that column; any further rows are ignored.
                return lastCol[0];

            }
            catch (Exception e)
            {
                _logger.LogError(e, "Analyze error.");
                // A bare throw rethrows with the original stack trace.
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so every start entry gets an end entry.
                _logger.LogDebug("End query data, query info: {@queryInfo}", queryInfo);
            }

            #endregion
        }

        /// <summary>
        /// GetRequiredService throws InvalidOperationException when a factory is not registered.
        /// Only the analytic model factory also receives the access token.
        /// </summary>
        private IDataAnalyzer ChooseDataAnalyzer(AnalysisModelType modelType, IEnumerable<Claim> claims, string? accessToken)
        {
            switch (modelType)
            {
                case AnalysisModelType.AnalyticModel:
                    {
                        var analyticModelFactory =
                            _scopedServices.GetRequiredService<IModelXAnalyzerFactory>();
                        return analyticModelFactory?.Create(claims, accessToken) ?? null;
                    }

                case AnalysisModelType.COT:
                    {
                        var cotFactory =
                            _scopedServices.GetRequiredService<ICOTAnalyzerFactory>();
                        return cotFactory?.Create(claims) ?? null;
                    }

                case AnalysisModelType.PushDataset:
                    {
                        var pushDatasetFactory =
                            _scopedServices.GetRequiredService<IPushDatasetAnalyzerFactory>();
                        return pushDatasetFactory?.Create(claims) ?? null;
                    }

                case AnalysisModelType.StreamDataset:
                    {
                        var streamDatasetFactory =
                            _scopedServices.GetRequiredService<IStreamDatasetAnalyzerFactory>();
                        return streamDatasetFactory?.Create(claims) ?? null;
                    }
                default:
                    // Reached only for values outside the four named members, such as a cast
                    // integer.
                    throw new InvalidOperationException($"Unsupported model type enum: {modelType}");
            }
        }

        private async Task<AnalysisModelType> DetectAnalysisModelTypeAsync(string documentId, IExecuteSession exeSession)
        {
            // The document is read through the execute session, not the storage session used by
            // the CRUD methods.
            var dataMonitoringDocument = await exeSession.FetchAsync<Grapecity.Enterprise.Server.Storage.Document>(documentId);

            if (dataMonitoringDocument == null)
            {
                // A missing document raises a data monitoring exception built from an error code.
                throw DataMonitoringException.BuildDataMonitoringException(540002);
            }

            // Type and extension are compared ignoring case, and leading dots are trimmed first.
            // Example: a "Dataset" document with extension ".CDST" gives COT.
            if (dataMonitoringDocument.Value.DocumentType.Equals("dataset", StringComparison.InvariantCultureIgnoreCase))
            {
                if (dataMonitoringDocument.Value.FileExt.TrimStart('.').Equals("cdst", StringComparison.InvariantCultureIgnoreCase))
                {
                    return AnalysisModelType.COT;
                }
                else if (dataMonitoringDocument.Value.FileExt.TrimStart('.').Equals("pdst", StringComparison.InvariantCultureIgnoreCase))
                {
                    return AnalysisModelType.PushDataset;
                }
                else if (dataMonitoringDocument.Value.FileExt.TrimStart('.').Equals("sdst", StringComparison.InvariantCultureIgnoreCase))
                {
                    return AnalysisModelType.StreamDataset;
                }
            }
            else if (dataMonitoringDocument.Value.DocumentType.Equals("smdsc", StringComparison.InvariantCultureIgnoreCase))
            {
                if (dataMonitoringDocument.Value.FileExt.TrimStart('.').Equals("modelx", StringComparison.InvariantCultureIgnoreCase))
                {
                    return AnalysisModelType.AnalyticModel;
                }
            }

            // Any other pairing, such as a dataset with an unlisted extension or a "smdsc"
            // document without "modelx", ends here.
            throw new InvalidOperationException($"Unsupported document type/ext: " +
                            $"{dataMonitoringDocument.Value.DocumentType}, {dataMonitoringDocument.Value.FileExt}");
        }

        private string GetFriendlyName(IStorageSession storageSession)
        {
            var name = storageSession.CurrentUser.FriendlyName;
            // Exact, case-sensitive match; any other name is returned unchanged.
            if (name == "$local_admin")
            {
                name = "admin";
            }

            return name;
        }

        /// <summary>
        /// Only a Sunday first day gives WeekType.Western_traditional (weeks from Sunday). Every other first day, such as Saturday,
        /// falls back to WeekType.ISO_8601 (weeks from Monday).
        /// </summary>
        private static WeekType GetWeekType(CultureInfo cultureInfo)
        {
            return cultureInfo.DateTimeFormat.FirstDayOfWeek switch
            {
                DayOfWeek.Monday => WeekType.ISO_8601,
                DayOfWeek.Sunday => WeekType.Western_traditional,
                _ => WeekType.ISO_8601,
            };
        }

        #region Sort

        internal static IQueryable<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>> OrderDataMonitoring(string orderBy, IStorageSession session, IQueryable<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>> dataMonitorings)
        {
            if (string.IsNullOrEmpty(orderBy))
            {
                return dataMonitorings;
            }

            //按字段排序
            var sortItemList = orderBy.Split(',').Select(s => s.Trim());

            // The first recognized key starts the order with OrderBy or OrderByDescending; later
            // keys add tie-breaks with ThenBy or ThenByDescending.
            IOrderedQueryable<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>>? orderedWrapper = null;

            foreach (var sortItem in sortItemList)
            {
                // +asc, -desc, other->asc
                var asc = !sortItem.StartsWith("-");
                // All leading signs are stripped before matching, and matching is case-sensitive:
                // "Name" or other unknown keys are skipped.
                switch (sortItem.TrimStart('+', '-'))
                {
                    case "name":
                        orderedWrapper = orderedWrapper == null
                            ? (asc ? dataMonitorings.OrderBy(d => d.Value.Name) : dataMonitorings.OrderByDescending(d => d.Value.Name))
                            : (asc ? orderedWrapper.ThenBy(d => d.Value.Name) : orderedWrapper.ThenByDescending(d => d.Value.Name));
                        break;
                    case "created":
                        orderedWrapper = orderedWrapper == null
                            ? (asc ? dataMonitorings.OrderBy(d => d.Created) : dataMonitorings.OrderByDescending(d => d.Created))
                            : (asc ? orderedWrapper.ThenBy(d => d.Created) : orderedWrapper.ThenByDescending(d => d.Created));
                        break;
                    case "modified":
                        orderedWrapper = orderedWrapper == null
                            ? (asc ? dataMonitorings.OrderBy(d => d.Modified) : dataMonitorings.OrderByDescending(d => d.Modified))
                            : (asc ? orderedWrapper.ThenBy(d => d.Modified) : orderedWrapper.ThenByDescending(d => d.Modified));
                        break;
                }
            }

            return orderedWrapper!;
        }

        #endregion

        private static void OnDataMonitoringInserted(IStorageSession storageSession, Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring> envelope)
        {
            // Grants full operations on the new entity to each org admin role in the current
            // user's org path.
            storageSession.CurrentUser.GetOrgAdminRolesInTheOrgPath().ForEach(orgAdminRole =>
            {
                storageSession.ChangePermission(envelope, orgAdminRole, Operations.All);
            });
        }
    }
}
