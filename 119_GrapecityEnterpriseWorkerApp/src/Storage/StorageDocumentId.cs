using System;
using System.Globalization;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// A document id with an optional revision, written "{id}" or "{id}.{revision}" in URLs.
    /// </summary>
    public readonly struct StorageDocumentId
    {
        public static readonly StorageDocumentId Null = default;

        public StorageDocumentId(string docId, int? revision = null)
        {
            DocId = docId;
            Revision = revision;
        }

        public string DocId { get; }

        public int? Revision { get; }

        /// <summary>
        /// The id must be non-empty; a part after the last dot must be a revision number.
        /// </summary>
        public static bool TryParse(string id, out StorageDocumentId documentId)
        {
            documentId = Null;
            if (string.IsNullOrWhiteSpace(id))
            {
                return false;
            }
            var dot = id.LastIndexOf('.');
            if (dot < 0)
            {
                documentId = new StorageDocumentId(id);
                return true;
            }
            if (dot == 0 || !int.TryParse(id.Substring(dot + 1), NumberStyles.None, CultureInfo.InvariantCulture, out var revision))
            {
                return false;
            }
            documentId = new StorageDocumentId(id.Substring(0, dot), revision);
            return true;
        }

        public override string ToString()
        {
            return Revision.HasValue ? $"{DocId}.{Revision.Value.ToString(CultureInfo.InvariantCulture)}" : DocId;
        }

        public static implicit operator string(StorageDocumentId documentId)
        {
            return documentId.ToString();
        }

        public static explicit operator StorageDocumentId(string id)
        {
            if (!TryParse(id, out var documentId))
            {
                throw new FormatException($"'{id}' is not a document id.");
            }
            return documentId;
        }
    }
}
