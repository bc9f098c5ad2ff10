using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Entries are keyed by string, and AddOrUpdate on an existing key replaces its info.
    /// GetCurrentInfo returns the key and info pairs stored at the time of the call.
    /// </summary>
    public interface IInitializationStatusService
    {
        /// <summary>
        /// 添加或者更新现有的初始化信息
        /// </summary>
        /// <param name="key">信息的key</param>
        /// <param name="info">信息的实体</param>
        void AddOrUpdate(string key, object info);

        /// <summary>
        /// 移除某一条信息
        /// </summary>
        /// <param name="key">信息的key</param>
        void Remove(string key);

        /// <summary>
        /// 获得当前所有的正在存储的信息
        /// </summary>
        /// <returns></returns>
        IEnumerable<(string key, object info)> GetCurrentInfo();
    }
}
