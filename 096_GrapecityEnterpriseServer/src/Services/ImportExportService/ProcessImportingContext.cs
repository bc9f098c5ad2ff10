/*
 * Pairs an import's ImportContext with its session id so both can be passed around as one object.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    public class ProcessImportingContext
    {
        public ImportContext Context { get; set; }
        public string SessionId { get; set; }
        public ProcessImportingContext(ImportContext context, string sessionId)
        {
            Context = context;
            SessionId = sessionId;
        }
    }
}
