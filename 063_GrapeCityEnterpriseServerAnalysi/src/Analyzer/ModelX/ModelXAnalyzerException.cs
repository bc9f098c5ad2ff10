using GrapeCity.Enterprise.AnalysisService.Facade;
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX
{
    /// <summary>
    /// Derives from AnalysisServiceException, so handlers catching that base type also catch
    /// model analyzer failures.
    /// </summary>
    public class ModelXAnalyzerException : AnalysisServiceException
    {
        public ModelXAnalyzerException(string message)
            : base(message)
        {
        }

        public ModelXAnalyzerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
