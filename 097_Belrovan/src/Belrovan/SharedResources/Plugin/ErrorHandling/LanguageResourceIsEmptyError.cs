/*
 * Builds the error for empty data or languages, with the fixed code 300012 and a fixed English
 * message.
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class LanguageResourceIsEmptyError : ErrorModel
    {
        public LanguageResourceIsEmptyError()
        {
            ErrorCode = 300012;
            ErrorMessage = "Datas or languages is empty.";
        }
    }
}
