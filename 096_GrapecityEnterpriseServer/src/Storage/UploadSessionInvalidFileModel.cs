/*
 * Stores the errors of a file that failed validation as error models, and converts them to and
 * from an InvalidFile or a set of UploadExceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Services.UploadService;

namespace Grapecity.Enterprise.Server.Storage
{
    public class UploadSessionInvalidFileModel
    {
        public List<UploadSessionErrorModel> Errors { get; set; }

        public UploadSessionInvalidFileModel()
        {
            Errors = new List<UploadSessionErrorModel>();
        }

        public InvalidFile ToInvalidFile()
        {
            // Select is lazy, so each conversion runs only when the sequence is enumerated.
            var uploadExceptions = Errors.Select(e => e.ToUploadException());
            var invalidFile = new InvalidFile(uploadExceptions);
            return invalidFile;
        }

        public static UploadSessionInvalidFileModel FromUploadExceptions(IEnumerable<UploadException> exceptions)
        {
            var obj = new UploadSessionInvalidFileModel();
            // ToList materializes the list at once, so later changes to the source sequence don't
            // affect Errors.
            obj.Errors = exceptions.Select(e => UploadSessionErrorModel.FromUploadException(e)).ToList();
            return obj;
        }
    }
}
