using System.Threading;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// The correlation id of the request the current asynchronous flow serves, for log entries
    /// ("CorrId") and for passing on to outgoing calls.
    /// </summary>
    public static class CorrelationContext
    {
        private static readonly AsyncLocal<string> _correlationId = new AsyncLocal<string>();

        public static string GetCorrelationId() => _correlationId.Value;

        public static void SetCorrelationId(string correlationId) => _correlationId.Value = correlationId;
    }
}
