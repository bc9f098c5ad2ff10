using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.WorkerApp
{
    /// <summary>
    /// The server a worker works for (Backend:ServerUrl), called with the current caller's token.
    /// </summary>
    public interface IBackendServer
    {
        Uri Url { get; }

        /// <summary>
        /// A relative uri is resolved against Url. The response is returned whatever its status.
        /// </summary>
        Task<HttpResponseMessage> Get(Uri uri);

        /// <summary>
        /// Throws InternalDocumentApiException when the server refuses the document.
        /// </summary>
        Task<DocumentDescription> GetDocumentDescription(string documentId);

        /// <summary>
        /// The document's content; throws InternalDocumentApiException when the server refuses it.
        /// </summary>
        Task<HttpResponseMessage> ReadDocument(string documentId);

        /// <summary>
        /// Posts a GraphQL request body (JSON) to the server's api/graphql.
        /// </summary>
        Task<HttpResponseMessage> GraphQl(string query);
    }
}
