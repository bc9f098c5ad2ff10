/*
 * Creates progress loggers; being disposable, its owner must dispose it when done.
 */
using System;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing
{
    /// <summary>
    /// 进度提供类
    /// </summary>
    public interface IProgressLoggerProvider : IDisposable
    {
        IProgressLogger CreateLogger();
    }
}
