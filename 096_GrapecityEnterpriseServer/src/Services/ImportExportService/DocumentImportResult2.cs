/*
 * Flat, JSON-serializable summary of one document import outcome. FromDocumentImportResult copies
 * the document's fields with null-conditional access. A result without a Document therefore still
 * yields an object carrying Error, Operation and Success, with the document fields left null.
 * ToByteArray and FromByteArray round-trip the object as UTF-8 JSON.
 */
using System;
using System.Text;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    public class DocumentImportResult2
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string ContentType { get; set; }
        public string FileExt { get; set; }
        public string DocumentType { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? Modified { get; set; }
        public bool? IsSystemReserved { get; set; }
        public ImportError Error { get; set; }
        public DocumentOperation Operation { get; set; }
        public bool Success { get; set; }

        /// <summary>
        /// Public properties are written as JSON, then encoded as UTF-8.
        /// </summary>
        public byte[] ToByteArray()
        {
            var json = JsonConvert.SerializeObject(this);
            return Encoding.UTF8.GetBytes(json);
        }

        /// <summary>
        /// Returns null instead of throwing when data is null or is not valid JSON for this type,
        /// so callers must check for null.
        /// </summary>
        public static DocumentImportResult2 FromByteArray(byte[] data)
        {
            if (data == null) return null;
            try
            {
                string s = Encoding.UTF8.GetString(data);
                return JsonConvert.DeserializeObject<DocumentImportResult2>(s);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Times pass through Utils.FixToLocalTime. Creator and modifier names, not ids, fill
        /// CreatedBy and ModifiedBy.
        /// </summary>
        public static DocumentImportResult2 FromDocumentImportResult(DocumentImportResult result)
        {
            return new DocumentImportResult2
            {
                Id = result.Document?.Id,
                Title = result.Document?.Value?.Title,
                DocumentType = result.Document?.Value?.DocumentType,
                FileExt = result.Document?.Value?.FileExt,
                ContentType = result.Document?.Value?.ContentType,
                CreatedBy = result.Document?.Value?.CreatorName,
                ModifiedBy = result.Document?.Value?.ModifierName,
                Created = Utils.FixToLocalTime(result.Document?.Created),
                Modified = Utils.FixToLocalTime(result.Document?.Modified),
                IsSystemReserved = result.Document?.Value?.IsSystemReserved,
                Error = result.Error,
                Operation = result.Operation,
                Success = result.Success
            };
        }
    }
}
