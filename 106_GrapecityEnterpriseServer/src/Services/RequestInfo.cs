/*
 * Mutable record describing one request: its source and device, server and client addresses, the
 * document, semantic model or dataset query involved, the action taken and the result URL. Every
 * field is an unvalidated string that may be null.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public class RequestInfo
    {
        public string Parameters { get; set; }

        public string ServerIP { get; set; }

        public string ClientIP { get; set; }

        public string Link { get; set; }

        public string SemanticModelVersion { get; set; }

        public string SemanticModelName { get; set; }

        public string DatasetQuery { get; set; }

        public string DocumentVersion { get; set; }

        public string DocumentName { get; set; }

        public string DocumentId { get; set; }

        public string RequestSource { get; set; }

        public string RequestDevice { get; set; }

        public string ActionType { get; set; }

        public string RequestID { get; set; }

        public string DocumentType { get; set; }

        public string ResultURL { get; set; }

        public string Description { get; set; }
    }
}
