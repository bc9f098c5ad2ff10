using System;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// A service error with a numeric code in ErrorCode, which is set separately from the
    /// constructors.
    /// </summary>
    public class AnalysisServiceException : Exception
    {
        public int ErrorCode { set; get; }

        /// <summary>
        /// Codes set in ErrorCode; they follow the 79xxx analysis execution codes of the plug-in.
        /// </summary>
        public static class ErrorTable
        {
            public const int ans_ReturnedRowsExceedQueryRowsLimit = 79008;
        }

        public AnalysisServiceException(string message) : base(message)
        {
        }

        public AnalysisServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
