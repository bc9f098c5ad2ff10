/*
 * Builds the repeated-keys language-resource error, with the fixed code 300013 and a fixed English
 * message.
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class LanguageResourceKeyRepeatError : ErrorModel
    {
        public LanguageResourceKeyRepeatError()
        {
            ErrorCode = 300013;
            ErrorMessage = "Keys are repeated.";
        }
    }
}
