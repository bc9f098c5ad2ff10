/*
 * Builds the unsupported-language error with code 300015, naming the given language in its
 * message. A null language leaves just " is not support."
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class LanguageResourceLanguageNotSupportError : ErrorModel
    {
        public LanguageResourceLanguageNotSupportError(string language)
        {
            ErrorCode = 300015;
            ErrorMessage = language + " is not support.";
        }
    }
}
