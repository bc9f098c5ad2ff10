/*
 * Wraps an execute session so migrators can fetch a stored Document by id synchronously, returning
 * null rather than throwing when the lookup fails.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public class MigreateExecuteSession : IMigreateExecuteSession
    {
        private IExecuteSession _executeSession;

        public MigreateExecuteSession(IExecuteSession executeSession)
        {
            _executeSession = executeSession;
        }

        public Document GetDocument(string dcumentId)
        {
            try
            {
                // Blocks on the async read, so a failed cast, a missing session or a faulted task
                // all end in null.
                var document = ((IStorageSession)_executeSession)?.GetAsync<Document>(dcumentId)?.Result?.Value;
                return document;
            }
            catch
            {
                return null;
            }
        }
    }
}
