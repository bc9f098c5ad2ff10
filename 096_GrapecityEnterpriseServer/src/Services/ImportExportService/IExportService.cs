using System.IO;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// 用于执行云系统设置的导出操作
    /// </summary>
    public interface IExportService
    {
        /// <summary>
        /// Creates an Export Context based on export items.
        /// </summary>
        /// <param name="items">Items to be exported.</param>
        /// <returns>Returns created export context.</returns>
        ExportContext CreateContext(ExportItemModel[] items);

        /// <summary>
        /// Async counterpart that produces ExportContext2. ExportContextToStream accepts only
        /// ExportContext, so this result cannot be passed to it. With throwError false, export
        /// errors are read through GetLastError.
        /// </summary>
        Task<ExportContext2> CreateContext2Async(ExportItemModel[] items);

        /// <summary>
        /// Writes the previously created export context into stream.
        /// </summary>
        /// <param name="context">Export context</param>
        /// <param name="stream">Export stream</param>
        /// <param name="throwError">Whether to throw error if there are exceptions happen during export. Set it to false to avoid throwing error.</param>
        Task ExportContextToStream(ExportContext context, Stream stream, bool throwError = true);

        /// <summary>
        /// 如果上一个Export过程中产生错误，这个函数可以获取该错误，以供查询
        /// </summary>
        ExportException GetLastError();
    }
}
