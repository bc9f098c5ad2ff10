namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    /// <summary>
    /// Answers whether a bearer token is one the server issued to a worker. A worker token is
    /// counted outside the concurrent-user licence, so only tokens this server handed out pass;
    /// the server hands none out to its workers (they act with the caller's own token), so no
    /// token passes.
    /// </summary>
    public class WorkerTokenService
    {
        public bool IsValid(string workerToken)
        {
            return false;
        }
    }
}
