using System.Collections.Generic;

namespace Grapecity.Enterprise.WorkerApp
{
    /// <summary>
    /// Document metadata and live references, as served by internalApi/documents/{id}/description.
    /// </summary>
    public class DocumentDescription
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public string Title { get; set; }

        public string FileName { get; set; }

        public int DocumentRev { get; set; }

        public List<DocumentReference> References { get; set; } = new List<DocumentReference>();

        public string Meta { get; set; }
    }
}
