using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.ExternalStorage
{
    /// <summary>
    /// 外部存储提供程序
    /// </summary>
    public interface IExternalStorageProvider
    {
        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 获取全部的设置选项
        /// </summary>
        /// <returns>一组设置选项</returns>
        IReadOnlyList<ExternalStorageSetting> GetSetttings();

        /// <summary>
        /// 验证外部存储设置
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="invalidKeys"></param>
        /// <returns></returns>
        bool ValidateSetings(Dictionary<string, object> settings, out List<string> invalidKeys);

        /// <summary>
        /// 交付文档
        /// </summary>
        /// <param name="content">数据流</param>
        /// <param name="contentName">数据在外部存储的存储名称，比如文件名</param>
        /// <param name="settings">设置项 Get全部可用的设置项目。</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task DeliverAsync(Stream content, string contentName, Dictionary<string, object> settings, CancellationToken cancellationToken = default);
    }
}
