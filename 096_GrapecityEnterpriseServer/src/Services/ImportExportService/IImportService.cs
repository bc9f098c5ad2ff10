/*
 * Parses an uploaded import package and checks which plugins its documents need. ParseImportStream
 * yields an ImportContext directly. ParseImportStreamAsync instead yields an ImportContext2, which
 * BuildImportContextAsync then turns into an ImportContext.
 */
using System.IO;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// 用于执行云系统设置的导入操作
    /// </summary>
    public interface IImportService
    {
        /// <summary>
        /// 将导入的数据流进行解析，解析后得到文档标识符列表、设置标识符列表
        /// </summary>
        /// <param name="sourceStream">导入的数据流</param>
        /// <param name="documentIds">解析后得到的文档标识符列表</param>
        /// <param name="settingIds">解析后得到的设置标识符列表</param>
        /// <param name="options">导入选项</param>
        /// <remarks>设置标识符列表为预留选项，暂时返回空列表。</remarks>
        ImportContext ParseImportStream(
            Stream sourceStream,
            out string[] documentIds,
            out string[] settingIds,
            ImportOptions options = default
            );

        /// <summary>
        /// This asynchronous parse is tied to a session id and returns an ImportContext2 rather
        /// than out arrays of document and setting ids.
        /// </summary>
        Task<ImportContext2> ParseImportStreamAsync(
            string sessionId,
            Stream sourceStream,
            ImportOptions options = default
        );

        /// <summary>
        /// 用于检查当前部署了相应的插件
        /// </summary>
        Plugins.IServerPlugin CheckCorrespondingPlugin(ILicensedPlugins plugins, string documentType);

        /// <summary>
        /// Unlike CheckCorrespondingPlugin, this returns only a bool and also takes the file
        /// extension into account.
        /// </summary>
        bool CheckAssociatedPlugin(ILicensedPlugins plugins, string documentType, string fileExtension);

        Task<ImportContext> BuildImportContextAsync(ImportContext2 context);
    }
}
