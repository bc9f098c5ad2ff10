/*
 * Builds the empty-document-name error with code 300007, adding no context entries.
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class EmptyDocumentNameErrorModel : ErrorModel
    {
        public EmptyDocumentNameErrorModel()
        {
            ErrorCode = 300007;
        }
    }
}
