using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using NewLife;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    /// <summary>
    /// Edit lock on one model, identified by LockNo and owned by UserInfo.
    /// </summary>
    public interface ILockService
    {
        /// <summary>
        /// Binds the lock to a model id and lock number.
        /// </summary>
        void RegisterLockInfo(string modelId, string lockNo);
        /// <summary>
        /// 锁属主
        /// </summary>
        UserInfo UserInfo { get; }

        /// <summary>
        /// 模型Id
        /// </summary>
        string ModelDocId { get; }

        /// <summary>
        /// 当前锁属性
        /// </summary>
        string LockNo { get; }
        ILogger Logger { get; }

        /// <summary>
        /// 释放锁
        /// </summary>
        Task<bool> Release();

        /// <summary>
        /// 比较并见上次比对清理缓存
        /// </summary>
        Task CompareAndClearCache();
        /// <summary>
        /// 序列化
        /// </summary>
        ILockServiceSerializable Serialize();
    }
}
