/*
 * Storage row that links a document and its revision to a draft id; DocumentId and DraftId are
 * marked Index(true).
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public class DocumentToDraftRef
    {
        [Index(true)]
        public string DocumentId { get; set; }
        public int DocumentRevision { get; set; }
        [Index(true)]
        public string DraftId { get; set; }
    }
}
