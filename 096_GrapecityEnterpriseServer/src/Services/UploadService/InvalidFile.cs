/*
 * Holds the validation errors of a file that failed validation, keeping the given sequence as is,
 * without copying.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public class InvalidFile
    {
        public IEnumerable<UploadException> ValidationErrors { get; }

        public InvalidFile(IEnumerable<UploadException> validationErrors)
        {
            ValidationErrors = validationErrors;
        }
    }
}
