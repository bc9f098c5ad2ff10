using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

/// <summary>
/// Outcome for one entity. The row count and refresh policy may be null when no value was produced.
/// </summary>
public interface IEntityResult
{
    IEntity Entity { get; }

    bool IsCompletedSuccessfully { get; }

    /// <summary>
    /// Gets the exception that caused the task to end prematurely. If the task completed successfully or has not yet thrown an exception, this will return <see langword="null"/>.
    /// </summary>
    Exception Exception { get; }

    /// <summary>
    /// 发生错误时，保存错误地点的Pipeline Stage
    /// </summary>
    Type FailedMiddleware { get; }

    public long? RowCount { get; }

    public RefreshPolicy? RefreshPolicy { get; }
}

/// <summary>
/// Holds one result per requested entity.
/// </summary>
public interface IPipelineResult
{
    public IEntityResult[] EntityResults { get; set; }
}
