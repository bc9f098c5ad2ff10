using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    /// <summary>
    /// The server side of the "cot" worker task: the COT worker writes the cache itself and answers
    /// with its result (CotKey, Columns, InsertedRows), which the dataset task manager reads from the
    /// task result; the response carries no stream.
    /// </summary>
    internal class CotWorkerProcessor : IWorkerTaskProcessor
    {
        public bool NeedValidation => false;

        public Task<IReadResultDirective> ReadResultFromStream(TaskResponseMessage result, Stream stream,
            CancellationToken token, Action<string> progress)
        {
            return Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);
        }

        public void Dispose()
        {
        }
    }
}
