using System;

namespace Grapecity.Enterprise.WorkerApp
{
    /// <summary>
    /// The server refused a request to internalApi/documents; ErrorMessage is the message the
    /// server sent back.
    /// </summary>
    public class InternalDocumentApiException : Exception
    {
        public InternalDocumentApiException(string errorMessage, int? errorCode)
            : base(errorCode.HasValue ? $"{errorMessage} (code {errorCode})" : errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }
    }
}
