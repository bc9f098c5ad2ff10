/*
 * Carries a language-resource error code and message, both given by the caller. Unlike the other
 * errors here, it does not derive from ErrorModel, so it sets no code of its own and both
 * properties stay settable after construction.
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class LanguageResourceCanNotGetSupportLanguageError
    {
        /// <summary>
        /// 語系資源失敗錯誤碼
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// 語系資源失敗錯誤訊息
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 實例化 LanguageResourceCanNotGetSupportLanguageError
        /// </summary>
        /// <param name="errorCode">語系資源失敗錯誤碼</param>
        /// <param name="errorMessage">語系資源失敗錯誤訊息</param>
        public LanguageResourceCanNotGetSupportLanguageError(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }
    }
}
