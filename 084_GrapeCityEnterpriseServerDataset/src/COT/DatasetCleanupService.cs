/*
 * Runs a scheduled local task that marks expired CoT entries of one dataset and removes them
 * through the CoT use-record service. ProcessAsync reads the dataset id from a Base64 JSON payload
 * and validates the dataset through DocumentValidationAsync, which must pass before anything is
 * removed. It then selects entries idle for more than four hours and removes them one at a time,
 * grouped by tenant. It returns a success response whose result holds a summary message and its
 * parameters. GetResult, HandleComplete and Dispose do no work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Document = Grapecity.Enterprise.Server.Storage.Document;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    /// <summary>
    /// Property bag that pairs a success flag with an error code, message, message key and context
    /// dictionary, plus an inserted-row count and column, key and criteria strings.
    /// </summary>
    class CotWorkerResponseDetail
    {
        public string Columns { get; set; }
        public string CotKey { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public long InsertedRows { get; set; }
        public string NextIUCriteria { get; set; }
        public bool Succeeded { get; set; }
        public string ErrorMessageKey { get; set; }
        public Dictionary<string, string> ErrorContextDict { get; set; }
    }

    class DatasetCleanupProcessor : ILocalTaskProcessor, IDisposable
    {
        private readonly ILogger _logger;
        private readonly ICotUseRecordService _cotUseRecordService;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly IClusterNodeManager _clusterNodeManager;

        /// <summary>
        /// Category name kept as a constant next to the processor's dependencies.
        /// </summary>
        private const string LockCategory = "CotEntry";

        public DatasetCleanupProcessor(IConfiguration configuration, IStorageSessionFactory storageSessionFactory,
            ICotUseRecordService cotUseRecordService, ILogger<DatasetCleanupProcessor> logger,
            IClusterNodeManager clusterNodeManager)
        {
            _sessionFactory = storageSessionFactory;
            _logger = logger;
            _cotUseRecordService = cotUseRecordService;
            _clusterNodeManager = clusterNodeManager;
        }


        /// <summary>
        /// No result is read back for this task, so the null directive is returned.
        /// </summary>
        public Task<IReadResultDirective> GetResult(TaskRequestMessage task, TaskResponseMessage response, CancellationToken token)
        {
            return Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);
        }

        public Task HandleComplete(TaskResponseMessage result)
        {
            return Task.CompletedTask;
        }

        public async Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token)
        {
            _logger.LogInformation("Clean up expired CoT files!");

            // The session runs as the local admin and is disposed when ProcessAsync returns; here
            // it is used only by DocumentValidationAsync.
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);

            // Stays empty when the payload is missing, is the literal two-quote string, decodes to
            // an empty string or lacks a datasetId key; validation then fails with the empty-id
            // error.
            var datasetId = "";
            if (task.Payload != null)
            {
                var unEncodeString = task.Payload.GetValueOrDefault("unEncodeString") as string;
                if (unEncodeString != null && unEncodeString != "''")
                {
                    // The payload value is Base64 text of a UTF-8 JSON object, for example one
                    // whose datasetId key holds the document id.
                    var unEncodeObj = Encoding.UTF8.GetString(Convert.FromBase64String(unEncodeString));
                    if (!String.IsNullOrEmpty(unEncodeObj))
                    {
                        var objDictionary1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<String, Object>>(unEncodeObj);
                        if(objDictionary1.ContainsKey("datasetId"))
                            datasetId = objDictionary1.FirstOrDefault(ele => ele.Key == "datasetId").Value.ToString();
                    }
                }
            }

            // A non-null result means a check failed, and that fail response is returned before
            // any entry is touched.
            var validationResult = await DocumentValidationAsync(session, task, datasetId);
            if (validationResult != null) return validationResult;



            var applicableTimeSpan = TimeSpan.FromHours(4);

            // Worked example: at 12:00 the cutoff is 08:00, so an entry last used at 07:30 is
            // selected, while a never-used entry created at 09:00 is kept.
            var cutoff = DateTime.Now - applicableTimeSpan;

            // Every entry is fetched, then filtered in memory to this dataset, to entries not
            // already marked Expired, and to entries older than the cutoff by last use or, if
            // never used, by creation time.
            var cotEntries = await _cotUseRecordService.GetCotEntries(token);

            var expiredEntries = cotEntries.Where(c => 
                c.DatasetId == datasetId &&
                c.CotEntry.Value.Operation != CotOperation.Expired &&
                (c.LastUsedTime.HasValue ? cutoff > c.LastUsedTime.Value : cutoff > c.Created))
                .Select(c => new
                {
                    CotEntry = c.CotEntry,
                    TenantContextValue = c.TenantContextValue,
                    CotUseRecordId = c.CotUseRecordId,
                    DatasetId = c.DatasetId
                }).ToList();

            // Entries with a null tenant are grouped under the empty-string key so that every
            // entry has a usable dictionary key.
            var entriesByTenant = expiredEntries
                .GroupBy(e => e.TenantContextValue ?? "")
                .ToDictionary(p => p.Key, p => p);

            var tenantContextValues = entriesByTenant.Keys;

            // The timing covers only the removal loop, not the fetch or the validation.
            var startAt = DateTime.Now;


            var errors = new List<string>();
            var successfulEntries = new List<string>();

            foreach (var tenantContextValue in tenantContextValues)
            {
                foreach (var entry in entriesByTenant[tenantContextValue])
                {
                    var cotEntry = entry.CotEntry.Value;

                    try
                    {
                        // The entry is marked Expired before it is handed to the service, so the
                        // service receives it in the expired state.
                        cotEntry.Operation = CotOperation.Expired;

                        await _cotUseRecordService.RemoveCotEntry(entry.CotUseRecordId, cotEntry); 

                        _logger.LogInformation($"Remove CoT files, Dataset Id: {entry.DatasetId}, Key: {cotEntry.CotKey}");

                        successfulEntries.Add(entry.CotUseRecordId);
                    }
                    catch (Exception ex)
                    {
                        errors.Add($"Dataset {entry.DatasetId}: {ex.Message}");
                    }
                }
            }


            var span = DateTime.Now - startAt;

            var message = $"Clean Up Complete: {successfulEntries.Count} successful, {errors.Count} failed. Total milliseconds: {span.TotalMilliseconds}";
            // Holds the same three values as the message (success count, failure count, elapsed
            // milliseconds) as strings, in that order.
            string[] messageParameters = new string[] { Convert.ToString(successfulEntries.Count), Convert.ToString(errors.Count), Convert.ToString(span.TotalMilliseconds) };

            _logger.LogInformation(message);
            
            // The response is a success even when some removals failed; the failures appear only
            // in the counts.
            var response = task.CreateSuccessResponse();
            response.Result = new Dictionary<string, object> { ["Message"] = message, ["MessageParameters"] = messageParameters };
            return response;
        }


        /// <summary>
        /// Returns null when every check passes, otherwise a fail response with its own error code.
        /// The checks run in order: non-empty id, read permission, an existing dataset record
        /// looked up by DocId, then Indexed being true.
        /// </summary>
        private async Task<TaskResponseMessage> DocumentValidationAsync(IStorageSession session, TaskRequestMessage task, string datasetId)
        {
            if (string.IsNullOrEmpty(datasetId))
            {
                var msg = "Dataset document id '" + datasetId + "' is empty.";
                _logger.LogError(msg);
                var errorResult = task.CreateFailResponse(new TaskError
                    { ErrorCode = 417001, Message = msg });
                return errorResult;
            }

            // Permission is checked before the dataset record is read, so a caller without read
            // access gets the access error and not the missing-data one.
            if ((await session.HasPermissionsAsync<Document>(datasetId, Operations.Read)) == false)
            {
                var msg = "Access denied to specified dataset document.";
                _logger.LogError(msg);
                var errorResult = task.CreateFailResponse(new TaskError
                    { ErrorCode = 417002, Message = msg });
                return errorResult;
            }

            var datasetExtEnv = await session.ReadCacheOrFetchAsync<Server.Dataset.Dataset>("DocId", datasetId);

            if (datasetExtEnv == null)
            {
                var msg = "Dataset extension information is missing.";
                _logger.LogError(msg);
                var errorResult = task.CreateFailResponse(new TaskError
                    { ErrorCode = 417003, Message = msg });
                return errorResult;
            }

            // A dataset that is not Indexed is rejected here, so it never reaches cleanup.
            if (datasetExtEnv.Value.Indexed == false)
            {
                var msg = "Dataset type is not FOR-DASHBOARD.";
                _logger.LogError(msg);
                var errorResult = task.CreateFailResponse(new TaskError
                    { ErrorCode = 417004, Message = msg });
                return errorResult;
            }

            return null;
        }

        public void Dispose()
        {
        }
    }
}
