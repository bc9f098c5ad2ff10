/*
 * Builds the error for a null model, data or languages, with the fixed code 300011 and a fixed
 * English message.
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class LanguageResourceIsNullError : ErrorModel
    {
        public LanguageResourceIsNullError()
        {
            ErrorCode = 300011;
            ErrorMessage = "Model, Datas or Languages is null.";
        }
    }
}
