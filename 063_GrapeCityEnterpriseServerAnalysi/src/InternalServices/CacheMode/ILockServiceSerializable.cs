/*
 * Storable form of a lock service: owner, model id and lock number. Deserialize turns it back into
 * a live ILockService, using the given service provider.
 */
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    /// <summary>
    /// 锁服务可序列化
    /// </summary>
    public interface ILockServiceSerializable
    {
        public UserInfo UserInfo { get; set; }
        public string ModelId { get; set; }
        public string LockNo { get; set; }
        /// <summary>
        /// 反序列化
        /// </summary>
        ILockService Deserialize(IServiceProvider serviceProvider);
    }
}
