/*
 * One entity's state as seen by readers. Status, progress and row count are nullable, so a reader
 * must allow for any of them being unset.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    public interface IEntityProcess
    {
        string EntityId { get; }
        EntityStatus? EntityStatus { get; }
        Progress? Progress { get; }
        Exception Exception { get; }
        long? RowCount { get; }
    }
}
