/*
 * Declares the cache-loading entry points for a model. GetData pulls the given entities and
 * incremental entities, and ReloadData does the same with two extra flags. Both return an
 * IPipelineResult holding per-entity results.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;

/// <summary>
/// ReloadData's waitingForLock and rebuild have the same names and false defaults as the matching
/// ReloadDataContext.CreateInstance parameters, which expose them as WaitingForDbLock and Rebuild.
/// </summary>
public interface IMonetDbCacheFactory
{
    //modeldocid 用来cache 锁的构建。同一个cache 不允许并发拉取
    //entities 实体列表
    //cancellationToken 外部取消。定时任务会用到
    //providers 多个进度显示对象
    //users 用户上下文(当前用户的权限信息)
    //forceAsync: 新cache 是否存储到 M_FILE_ 外部缓存
    Task<IPipelineResult> GetData(
        ModelId modelId,
        IEntity[] entities,
        IReadOnlyList<IIncrementalEntity> incrementalEntities,
        CancellationToken cancellationToken,
        IProgressLoggerProvider[] providers = null,
        IEnumerable<Claim> users = null,
        bool forceAsync = false
    );

    //waitingForLock 恢复锁定时的重新拉取cache
    //rebuild 重建的时候拉取cache
    Task<IPipelineResult> ReloadData(
        ModelId modelId,
        IEntity[] entities,
        IReadOnlyList<IIncrementalEntity> incrementalEntities,
        CancellationToken cancellationToken,
        IProgressLoggerProvider[] providers = null,
        IEnumerable<Claim> users = null,
        bool forceAsync = false,
        bool waitingForLock = false,
        bool rebuild = false
    );
}
