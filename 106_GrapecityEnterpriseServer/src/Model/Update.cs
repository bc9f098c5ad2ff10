/*
 * Result of a document update: a success flag and, on failure, an UpdateError with a code, text
 * and context object.
 */
namespace Grapecity.Enterprise.Server.Model
{
    public class DocumentUpdateResult
    {
        public bool Success { get; set; }
        public UpdateError Error { get; set; }
    }

    /// <summary>
    /// Has the same shape as DocumentDownload.DownloadError but is a separate type.
    /// </summary>
    public class UpdateError
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 错误相关说明
        /// </summary>
        public string ErrorText { get; set; }

        /// <summary>
        /// 关联错误的上下文
        /// </summary>
        public object Context { get; set; }
    }
}
