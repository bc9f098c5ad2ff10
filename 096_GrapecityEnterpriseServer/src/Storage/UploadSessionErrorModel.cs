/*
 * A flat copy of an upload error that the session models nest and serialize. ToUploadException and
 * FromUploadException convert between this model and the exception.
 */
using Grapecity.Enterprise.Server.Services.UploadService;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Storage
{
    public class UploadSessionErrorModel
    {
        /// <summary>
        /// 信息码
        /// </summary>
        public string ErrorKey { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 指示这是一个引用错误
        /// </summary>
        public bool IsReferenceError { get; set; }

        /// <summary>
        /// 上下文，用作后续处理
        /// </summary>
        public Dictionary<string, string> Context { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// 认证过期警告
        /// </summary>
        public bool IsAuthRequiredWarring { get; set; }

        /// <summary>
        /// ErrorMessage is not passed on. Only the key, the context and the two flags reach the new
        /// exception.
        /// </summary>
        public UploadException ToUploadException()
        {
            return new UploadException(ErrorKey, Context, IsReferenceError, IsAuthRequiredWarring);
        }

        /// <summary>
        /// Context is assigned by reference, replacing the empty dictionary from the initializer,
        /// so the model and the exception share one dictionary. A null exception throws here.
        /// </summary>
        public static UploadSessionErrorModel FromUploadException(UploadException exception)
        {
            return new UploadSessionErrorModel
            {
                ErrorKey = exception.ErrorMessageKey,
                ErrorMessage = exception.ErrorMessage,
                Context = exception.Context,
                IsReferenceError = exception.IsReferenceError,
                IsAuthRequiredWarring = exception.IsAuthRequiredWarning
            };
        }

    }
}
