/*
 * Result shapes for a document download: a success flag and, on failure, a DownloadError with a
 * numeric code, text and an arbitrary context object.
 */
namespace Grapecity.Enterprise.Server.Model
{
    public class DocumentDownload
    {
        /// <summary>
        /// Nested, so callers name it DocumentDownload.DocumentDownloadResult.
        /// </summary>
        public class DocumentDownloadResult
        {
            public bool Success { get; set; }
            public DownloadError DownloadError { get; set; }
        }

        public class DownloadError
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
}
