/*
 * Carries the outcome of validating one uploaded file, either a list of errors or a validated-file
 * model, and moves it to and from a UTF-8 JSON stream. FromUploadExceptions and FromValidatedFile
 * build it from a validation result, ToStream serializes it, and FromStream reads it back. The
 * separate UploadSessionValidatedFileInfo record is stored under the table name UploadSessionVFI
 * and holds only a required file id.
 */
using Grapecity.Enterprise.Server.Services.UploadService;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Grapecity.Enterprise.Server.Storage
{
    public class UploadSessionValidatedFileContent
    {
        public UploadSessionInvalidFileModel InvalidFileInfo { get; set; }
        public UploadSessionValidatedFileModel ValidatedFileInfo { get; set; }

        /// <summary>
        /// Serializes the whole object, including both nested models and their lists. The stream is
        /// rewound to position zero so a reader starts at the first byte. The caller owns the
        /// returned stream.
        /// </summary>
        public Stream ToStream()
        {
            string json = JsonConvert.SerializeObject(this);
            byte[] content_bytes = Encoding.UTF8.GetBytes(json);
            var ms = new MemoryStream();
            ms.Write(content_bytes, 0, content_bytes.Length);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        public static UploadSessionValidatedFileContent FromStream(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            // The buffer is sized from the total Length, but reading starts at the stream's
            // current position. The stream must therefore support Length.
            var bytes = new byte[stream.Length];
            // Reads until the buffer is full or the stream ends; only the bytes read are decoded.
            int read = 0, n;
            while (read < bytes.Length && (n = stream.Read(bytes, read, bytes.Length - read)) > 0)
            {
                read += n;
            }
            string content = Encoding.UTF8.GetString(bytes, 0, read);
            UploadSessionValidatedFileContent vfi = JsonConvert.DeserializeObject<UploadSessionValidatedFileContent>(content);
            return vfi;
        }

        public static UploadSessionValidatedFileContent FromUploadExceptions(IEnumerable<UploadException> validationErrors)
        {
            var content = new UploadSessionValidatedFileContent();
            // With null or no errors, InvalidFileInfo stays null, and the content comes back with
            // both properties null.
            if (validationErrors != null && validationErrors.Any())
            {
                content.InvalidFileInfo = UploadSessionInvalidFileModel.FromUploadExceptions(validationErrors);
            }

            return content;
        }

        /// <summary>
        /// Only ValidatedFileInfo is set; InvalidFileInfo stays null.
        /// </summary>
        public static UploadSessionValidatedFileContent FromValidatedFile(ValidatedFile file)
        {
            var content = new UploadSessionValidatedFileContent();
            content.ValidatedFileInfo = UploadSessionValidatedFileModel.FromValidatedFile(file);
            return content;
        }

    }

    [TableName("UploadSessionVFI")]
    public class UploadSessionValidatedFileInfo
    {
        [Required]
        public string FileId { get; set; }

        public UploadSessionValidatedFileInfo()
        {
        }

        /// <summary>
        /// Sets the file id at construction; the parameterless constructor leaves it null.
        /// </summary>
        public UploadSessionValidatedFileInfo(string fileId)
        {
            FileId = fileId;
        }
    }
}
