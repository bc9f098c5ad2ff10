using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// 删除修订的报告
    /// </summary>
    public interface IRevisionDeletionReport
    {
        /// <summary>
        /// 请求删除的版本
        /// </summary>
        public int Version { get; }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Succeeded { get; }

        /// <summary>
        /// 异常时的数据库异常
        /// </summary>
        public StorageException? Exception { get; }
    }
}
