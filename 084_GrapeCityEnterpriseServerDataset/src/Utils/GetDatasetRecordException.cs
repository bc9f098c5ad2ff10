using System;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Reading a dataset's records failed; ErrorResult is the answer the endpoints return for it.
    /// </summary>
    internal class GetDatasetRecordException : Exception
    {
        public int ErrorCode { get; }

        public ErrorResult ErrorResult { get; }

        public GetDatasetRecordException(int errorCode, string message, ErrorResult errorResult) : base(message)
        {
            ErrorCode = errorCode;
            ErrorResult = errorResult;
        }
    }
}
