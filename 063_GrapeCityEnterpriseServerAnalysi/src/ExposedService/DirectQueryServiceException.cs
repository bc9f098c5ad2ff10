/*
 * Defines an exception for direct-query service failures, derived from AnalysisServiceException;
 * both constructors only forward the message, and optionally an inner exception, to the base.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ExposedService
{
    public class DirectQueryServiceException : AnalysisServiceException
    {
        public DirectQueryServiceException(string message)
            : base(message)
        {
        }

        public DirectQueryServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
