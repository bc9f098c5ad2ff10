/*
 * Prepares and reads back reporting export tasks for a worker. AfterCreated serializes the task
 * payload to JSON, runs it through custom content injection with the task's token, and keeps the
 * result in a field. GetPayload later parses that stored JSON into a dictionary, so AfterCreated
 * must run first on the same instance. ReadResultFromStream decides whether a finished task yields
 * its raw output stream or no result.
 */
using System.Diagnostics.CodeAnalysis;
using Grapecity.Enterprise.Reporting.Plugin.Controllers;
using Grapecity.Enterprise.Reporting.Plugin.Services;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using ReadStreamDirective = Grapecity.Enterprise.Scheduler.Facade.Models.ReadStreamDirective;
using Belrovan.Server.Controllers;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Reporting.Plugin.Worker
{
    internal class ReportingExportWorkerProcessor : IWorkerTaskProcessor
    {
        private IConfiguration _settings;
        private IMemoryCache _memoryCache = null!;
        private IUserFunctionService _userFunctionService = null!;

        /// <summary>
        /// Holds the injected JSON payload between AfterCreated and GetPayload; it stays null until
        /// AfterCreated has completed.
        /// </summary>
        private string _payload = null!;
        public bool NeedValidation => false;

        public ReportingExportWorkerProcessor(IConfiguration settings, IMemoryCache memoryCache, IUserFunctionService userFunctionService)
        {
            _settings = settings;
            _memoryCache = memoryCache;
            _userFunctionService = userFunctionService;
        }


        async Task<TaskResponseMessage> IWorkerTaskProcessor.AfterCreated(TaskRequestMessage task, CancellationToken token, Action<string> process)
        {
            _payload = await CustomContentImpl.InjectCustomContentAsync(_settings, _memoryCache, task.Token, JsonConvert.SerializeObject(task.Payload), _userFunctionService);

            // No response message is produced here; the call exists only to build and store the
            // payload.
            return null!;
        }

        Dictionary<string, object> IWorkerTaskProcessor.GetPayload(TaskRequestMessage task, Action<string> process)
        {
            return JObject.Parse(_payload).ToObject<Dictionary<string, object>>();
        }

        public Task<IReadResultDirective> ReadResultFromStream([NotNull] TaskResponseMessage result, [NotNull] Stream stream, CancellationToken token, Action<string> progress)
        {
            if (!result.Succeeded)
                return Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);
            // A missing or null "RenderingSkipped" entry counts as false. For example, a result
            // with RenderingSkipped set to true yields no result, while a result without the key
            // returns the raw stream.
            if (result.Result.TryGetValue("RenderingSkipped", out var outcome) && outcome != null ?
                (bool)outcome : false)
                return Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);
            return Task.FromResult<IReadResultDirective>(new ReadStreamDirective.RawStreamResultDirective(stream, false));
        }
        public void Dispose()
        {

        }
    }
}
