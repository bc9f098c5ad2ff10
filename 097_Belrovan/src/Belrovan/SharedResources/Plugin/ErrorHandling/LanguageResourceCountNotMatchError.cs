/*
 * Builds the error for a data count that differs from the language count, with the fixed code
 * 300014 and a fixed English message.
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class LanguageResourceCountNotMatchError : ErrorModel
    {
        public LanguageResourceCountNotMatchError()
        {
            ErrorCode = 300014;
            ErrorMessage = "Data count not match with languages.";
        }
    }
}
