/*
 * Builds the document-not-found error with code 300006, storing the document id, title and an
 * optional type that defaults to null in its context.
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class DocumentWasNotFoundModel : ErrorModel
    {
        public DocumentWasNotFoundModel(string docId, string title, string docType = null)
        {
            ErrorCode = 300006;
            Context.Add("DocId", docId);
            Context.Add("Title", title);
            Context.Add("DocType", docType);
        }
    }
}
