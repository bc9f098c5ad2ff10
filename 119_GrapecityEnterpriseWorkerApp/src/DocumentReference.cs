using System;

namespace Grapecity.Enterprise.WorkerApp
{
    /// <summary>
    /// A document another document refers to, as the server's internalApi/documents/{id}/description
    /// lists it; ContentUrl is relative to the server.
    /// </summary>
    public class DocumentReference
    {
        public string DocumentId { get; set; }

        public int DocumentRev { get; set; }

        public string ResourceName { get; set; }

        public string ResourceDocType { get; set; }

        public Uri ContentUrl { get; set; }
    }
}
