using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.ExternalStorage
{
    /// <summary>
    /// 外部存储的工厂
    /// </summary>
    public interface IExternalStorageProviderFactory
    {
        /// <summary>
        /// 获取可以用的外部存储的提供程序的名字
        /// </summary>
        /// <param name="predicate">过滤外部存储的提供程序</param>
        /// <returns></returns>
        IReadOnlyList<string> GetExternalStorageTypeNames(Predicate<IExternalStorageProvider> predicate = null);

        /// <summary>
        /// 获取指定外部存储的提供程序
        /// </summary>
        /// <param name="storageTypeName"></param>
        /// <returns></returns>
        IExternalStorageProvider GetExternalStorage(string storageTypeName);
    }
}
