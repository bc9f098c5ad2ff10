/*
 * Defines the pipeline exception types. Build failures share code 100001 and one message, while
 * stage failures and cancellation use code 100002 and record the stage type in the exception data.
 */
using System;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines
{
    internal class PipelineCompileException : ClusterFunctionalitiesException
    {
        public PipelineCompileException() : base(100001, "Building pipeline failed", null)
        {
        }
    }

    /// <summary>
    /// These subclasses add nothing but their type, so callers can tell the build failures apart
    /// only by catching the specific class.
    /// </summary>
    internal class ConstructorNotFoundException : PipelineCompileException
    {
    }

    internal class ConstructorInvalidParametersException : PipelineCompileException
    {
    }

    internal class ProcessMethodNotFoundException : PipelineCompileException
    {
    }

    internal class ProcessMethodInvalidParametersException : PipelineCompileException
    {
    }

    internal class NextPipelineStageException : ClusterFunctionalitiesException
    {
        public NextPipelineStageException(Type middleware, Exception innerException) : base(100002, $"Throw an exception in the next stage <{middleware.Name}>", innerException)
        {
            // Keeping the name and type in Data puts them into Message and lets
            // MonetDbCacheFactory read MiddleWare back when it records fail results.
            this.AddInfo("StageName", middleware.Name).AddInfo("MiddleWare", middleware);
        }

        /// <summary>
        /// Lets subclasses supply their own message without an inner exception.
        /// </summary>
        protected NextPipelineStageException(Type middleware, string message) : base(100002, message, null)
        {
            this.AddInfo("StageName", middleware.Name).AddInfo("MiddleWare", middleware);
        }

        public string StageName => (string)Data["StageName"]!;
        public Type MiddleWare => (Type)Data["MiddleWare"]!;
    }

    internal class PipelineCanceledException : NextPipelineStageException
    {
        public PipelineCanceledException(Type middleware) : base(middleware, $"Pipeline is canceled in the stage {middleware.Name}")
        {
        }
    }
}
