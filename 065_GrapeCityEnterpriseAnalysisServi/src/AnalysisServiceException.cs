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

        public AnalysisServiceException(string message) : base(message)
        {
        }

        public AnalysisServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
