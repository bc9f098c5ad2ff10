/*
 * Writes a query result to a stream in one ResultFormat. AddFormatHeader sets response headers,
 * and FormatAsync serializes the model. If the stream is the response body, add the headers first,
 * because HTTP headers cannot change once the response has started.
 */
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using Grapecity.Enterprise.Server.Dataset.Model;
using Microsoft.AspNetCore.Http;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal interface IResultSetFormatter
    {
        ResultFormat ResultFormat { get; }

        void AddFormatHeader(HttpResponse response);

        Task FormatAsync(QueryResultModel model, Stream stream, FormatOptions options, CancellationToken cancellationToken);
    }
}
