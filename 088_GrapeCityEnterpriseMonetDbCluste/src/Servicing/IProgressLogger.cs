/*
 * Contract for reporting cache-load progress per model document and entity: LogProgress takes a
 * Progress step plus optional state, LogSuccess a row count, and LogFail the exception.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing
{
    /// <summary>
    /// 用于向外部传达进度信息。表示正在处理模型的数据，并传送进度、数据集合信息，以及是否在进度空闲状态。
    /// </summary>
    public interface IProgressLogger
    {
        void LogProgress(string modelDocId, IEntity entity, Progress progress, Dictionary<string, object> state = null);
        void LogSuccess(string modelDocId, IEntity entity, long rowCount);
        void LogFail(string modelDocId, IEntity entity, Exception exception);
    }
}
