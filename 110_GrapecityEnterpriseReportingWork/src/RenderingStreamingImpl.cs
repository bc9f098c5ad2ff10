/*
 * Runs a report render on a background task and holds back the HTTP response until one of two
 * things happens first: the render fails, or it reaches the stream provider's callback asking for
 * output. FailCheckRendering races these two outcomes through two TaskCompletionSources. It
 * returns either a failed result carrying a mapped FailCheckException, or a passed result that
 * holds the still-running render. ReportFailCheckResult must then be called with that result. It
 * writes either an error status and JSON body, or headers plus the render output. For a passed
 * result it completes the stream task the render was given, then awaits the render and appends a
 * "status" secondary stream.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.ReportingPayloads.Worker;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Worker.Rendering;
using Grapecity.Enterprise.ReportingWorker.Controllers;
using Grapecity.Enterprise.WorkerApp;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Streaming.Client;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.ReportingWorker;

internal static class RenderingStreamingImpl
{
    //
    // Fail check private
    //
    internal class FailCheckResult
    {
        /// <summary>
        /// Start time of the fail check; the passed path uses it to log the total elapsed time.
        /// </summary>
        public DateTime StartTime;
        public ILogger Logger;
    }

    private class FailCheckPassedResult : FailCheckResult
    {
        public string ReportName;
        public string FileExtension;
        public string ContentType;
        public bool IsPrint;
        /// <summary>
        /// Completes the response-stream task that the stream provider's callback returned to the
        /// render.
        /// </summary>
        public Action<Stream, CancellationToken> WriteRenderingResult;
        public FailCheckStreamProvider StreamProvider;
        public Task<RenderingResult> RenderingProcess;
        public CancellationTokenSource RenderingCts;
    }

    private class FailCheckFailedResult : FailCheckResult
    {
        public FailCheckException Error;
    }

    public static async Task<FailCheckResult> FailCheckRendering(
        IBackendServer server,
        string reportName,
        string fileExtension,
        string contentType,
        bool isPrint,
        Func<ResponseContext, IStreamProvider> createStreamProvider,
        Func<IStreamProvider, CancellationToken, Action<string>, RenderingResult> render,
        CancellationToken token,
        ILogger logger,
        Action<string, bool> progress
    )
    {
        progress("Commiting report fail check.", false);
        var waitForResponseStream = new TaskCompletionSource<ResponseContext>();
        // Completed with null when the render asks for its output stream, or with the exception if
        // the render fails before that point.
        var waitForFailCheckError = new TaskCompletionSource<Exception>();

        // Cancelling the caller's token cancels both waits, so the await below throws instead of
        // hanging.
        token.Register(() =>
        {
            waitForFailCheckError.TrySetCanceled();
            waitForResponseStream.TrySetCanceled();
        });

        // The callback marks the fail check as passed by setting null, then gives the render the
        // task that yields the response stream once ReportFailCheckResult supplies it.
        var streamProvider = new FailCheckStreamProvider(
            createStreamProvider,
            token,
            () =>
            {
                waitForFailCheckError.SetResult(null);
                return waitForResponseStream.Task;
            }
        );
        var start = DateTime.Now;
        // Cancelled when the caller's token is cancelled, and later when the client aborts the
        // request. Its token is passed to Task.Run and to the response context.
        var renderingCts = new CancellationTokenSource();
        token.Register(() => renderingCts.Cancel());

        string fileName = null;
        var renderingWithFailCheck = Task.Run(
            () =>
            {
                try
                {
                    // The template-name callback records a name that, if non-empty, replaces
                    // reportName as the download file name.
                    return render(streamProvider, token, templateName =>
                    {
                        fileName = templateName;
                    });
                }
                catch (Exception e)
                {
                    // Only the first outcome counts. If output was already requested, the
                    // exception is just rethrown and surfaces later through RenderingProcess. An
                    // inner exception is preferred so that the underlying cause is what gets
                    // mapped.
                    if (!waitForFailCheckError.Task.IsCompleted)
                    {
                        if(e.InnerException is not null) 
                            waitForFailCheckError.SetResult(e.InnerException);
                        else
                            waitForFailCheckError.SetResult(e);
                    }

                    throw;
                }
            },
            renderingCts.Token);

        // A null value means the render reached its output request, so the fail check passed.
        var failCheckException = await waitForFailCheckError.Task;
        if (failCheckException != null)
        {
            try
            {
                // Lets the render task finish and discards its rethrown exception before the task
                // and the token source are disposed.
                await renderingWithFailCheck;
            }
            catch (Exception)
            {
            }

            renderingWithFailCheck.Dispose();
            renderingCts.Dispose();


            FailCheckException failCheck;
            // Cases are tried in order. The bare StreamDataClientRemoteException case must stay
            // after the cases for codes 3601 and 1401/1402, or it would catch them first.
            switch (failCheckException)
            {
                case FailCheckException f:
                    failCheck = f;
                    break;
                case DataBuilderException dbe when dbe.ErrorCode is DataBuilderException.ErrorCodes.NoDataSet or DataBuilderException.ErrorCodes.Unknown:
                    failCheck = new NoDataSetException(dbe);
                    break;
                case DataBuilderException dbe when dbe.ErrorCode is DataBuilderException.ErrorCodes.SubreportNotDefined:
                    failCheck = new SubreportNotSpecifiedException(dbe, dbe.Data["Subreport"].ToString());
                    break;
                case StreamDataClientRemoteException e when e.ErrorCode is 3601:
                    // Source is used as the document id whose title appears in the error; GetTitle
                    // falls back to the id itself.
                    var title = await GetTitle(server, e.Source.ToString());
                    failCheck = new UnavailableCacheDataSetException(e, title);
                    break;
                case StreamDataClientRemoteException e when e.ErrorCode is 1401 or 1402:
                    failCheck = new UnavailableDatasourceException(e, e.Source.ToString());
                    break;
                case StreamDataClientRemoteException e:
                    failCheck = SpecifyDataClientException(e);
                    break;
                case InternalDocumentApiException e:
                    failCheck = new InternalDocumentApiFailCheckException(e.ErrorMessage, e);
                    break;
                default:
                    failCheck = new UnknownFailCheckException(failCheckException);
                    break;
            }

            // The error level logs only the message; the full exception with its stack goes to
            // debug.
            logger.LogError("Exception while rendering report.\r\nAdditional info: "+failCheckException.Message);
            logger.LogDebug($"Exception while rendering report.\r\nAdditional info: {failCheckException}");

            return new FailCheckFailedResult
            {
                Error = failCheck,
                StartTime = start,
            };
        }

        return new FailCheckPassedResult
        {
            StartTime = start,
            Logger = logger,
            //
            ReportName = string.IsNullOrEmpty(fileName) ? reportName : fileName,
            FileExtension = fileExtension,
            ContentType = contentType,
            IsPrint = isPrint,
            WriteRenderingResult = (stream, ct) => waitForResponseStream.SetResult(new ResponseContext
            {
                Stream = stream,
                Token = ct,
            }),
            StreamProvider = streamProvider,
            RenderingProcess = renderingWithFailCheck,
            RenderingCts = renderingCts,
        };
    }

    private static async Task<string> GetTitle(IBackendServer server, string documentId)
    {
        if (string.IsNullOrEmpty(documentId))
        {
            return string.Empty;
        }

        var escapedId = JsonEncodedText.Encode(documentId.Replace("\\", "\\\\").Replace("\"", "\\\"")).ToString();
        var query = $"id: \\\"{escapedId}\\\"";
        var graphqlQuery = $"{{\"query\": \"{{ document({query}){{ title }} }}\" }}";
        try
        {
            // Any failure in the request, the parse or the property lookup is swallowed, and the
            // document id is returned instead.
            var response = await server.GraphQl(graphqlQuery);
            var content = await response.Content.ReadAsStringAsync();

            using var jd = JsonDocument.Parse(content);
            var title = jd.RootElement.GetProperty("data").GetProperty("document").GetProperty("title").GetString();

            if (!string.IsNullOrEmpty(title))
            {
                return title;
            }
        }
        catch (Exception)
        {
            // ignored
        }

        return documentId;
    }

    public static async Task ReportFailCheckResult(FailCheckResult failCheckResult, HttpResponse response)
    {
        switch (failCheckResult)
        {
            case FailCheckFailedResult r:
            {
                switch (r.Error)
                {
                    // An empty report is reported as 204 with no body.
                    case EmptyReportFailCheckException:
                        response.StatusCode = StatusCodes.Status204NoContent;
                        break;
                    default:
                        // Invalid parameters give 422; every other fail-check error gives 400 with
                        // a camel-cased JSON DTO.
                        response.StatusCode = r.Error is InvalidParametersException
                            ? StatusCodes.Status422UnprocessableEntity
                            : StatusCodes.Status400BadRequest;
                        response.ContentType = "application/json";
                        await response.WriteAsync(JsonSerializer.Serialize(
                            new ReportingWorkerExceptionDTO(r.Error),
                            new JsonSerializerOptions()
                            {
                                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                            }));
                        break;
                }

                break;
            }
            case FailCheckPassedResult r:
            {
                response.StatusCode = StatusCodes.Status200OK;
                response.ContentType = r.ContentType;
                if (!r.IsPrint)
                {
                    // For example, "Sales" and ".pdf" give "Sales.pdf". Print requests get no
                    // attachment header.
                    var fileDisplayName = r.ReportName + r.FileExtension;
                    response.Headers.Add("Content-Disposition",
                        new ContentDispositionHeaderValue("attachment")
                        {
                            FileName = fileDisplayName,
                            FileNameStar = fileDisplayName,
                        }.ToString()
                    );
                }


                // If the client disconnects, the render's token source is cancelled.
                var tokenRegistration = response.HttpContext.RequestAborted.Register(() => r.RenderingCts.Cancel());
                using (var stream = new WriteOnlyStreamWrapper(response.Body))
                {
                    // Hands the wrapped response body to the render waiting in the stream provider
                    // callback.
                    r.WriteRenderingResult(stream, r.RenderingCts.Token);
                }
                
                try
                {
                    // Awaits the render and writes the ending status stream.
                    await StreamRenderResult(r.StreamProvider, r.RenderingProcess, r.Logger);
                }
                catch (OperationCanceledException e)
                {
                    // Cancellation is rethrown with a serialized RenderingCancelledException DTO
                    // as its message.
                    var error = JsonSerializer.Serialize(
                        new ReportingWorkerExceptionDTO(new RenderingCancelledException(e)),
                        new JsonSerializerOptions()
                        {
                            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                        });
                    throw new OperationCanceledException(error);
                }
                finally
                {
                    // The token source is disposed whether streaming succeeded, failed or was
                    // cancelled.
                    r.RenderingCts.Dispose();
                }

                r.Logger.LogInformation($"Finished rendering in {DateTime.Now - r.StartTime}");

                break;
            }
            default:
                // Reached for a null result or any FailCheckResult that is neither passed nor
                // failed.
                throw new ArgumentOutOfRangeException(nameof(failCheckResult));
        }
    }

    private static async Task StreamRenderResult(
        FailCheckStreamProvider streamProvider,
        Task<RenderingResult> renderingProcess,
        ILogger logger
    )
    {
        try
        {
            RenderingResult result = await renderingProcess;
            WriteEndingStatus(streamProvider, new RenderingStatus
            {
                Status = RenderingStatus.StatusType.Completed,
                PageCount = result.PageCount,
                IsLastPageReached = result.IsLastPageReached,
            });
        }
        catch (Exception e)
        {
            // Reports the pages written so far, but only when the provider is counting them;
            // otherwise it reports 0.
            var pageCount = streamProvider.IsPageCounting
                ? streamProvider.PageCount
                : 0;

            // GetBaseException walks down the inner exceptions, so a wrapped cancellation is also
            // rethrown as-is, without writing a status.
            if (e.GetBaseException() is OperationCanceledException)
            {
                logger.LogWarning("Task cancelled");
                throw;
            }

            logger.LogError("Exception while rendering report.\r\nAdditional info: " + e.Message);
            logger.LogDebug($"Exception while rendering report.\r\nAdditional info: {e}");
            WriteEndingStatus(streamProvider, new RenderingStatus
            {
                Status = RenderingStatus.StatusType.Failed,
                PageCount = pageCount,
                Error = e.Message,
                StackTrace = e.StackTrace,
            });
            // After writing a Failed status, data client errors are narrowed by message and
            // everything else is wrapped as UnknownRenderingException.
            switch (e)
            {
                case StreamDataClientRemoteException ex:
                    throw SpecifyDataClientException(ex);
                default:
                    throw new UnknownRenderingException(e);
            }
        }
    }

    private static FailCheckException SpecifyDataClientException(StreamDataClientRemoteException ex)
    {
        // The message must end with the matched text. Group 1 is the kind and group 2 the name.
        // For example, "You have not enough permission to access dataset 'Sales'" gives
        // DataNotAllowedException("dataset", "Sales", ex).
        var regexDataNotAllowed = new System.Text.RegularExpressions.Regex(
            "You have not enough permission to access (datasource|dataset|semantic model) '(.+)'$"
        );
        var match = regexDataNotAllowed.Match(ex.Message);
        if (match.Success)
        {
            return new DataNotAllowedException(
                match.Groups[1].Value, match.Groups[2].Value, ex);
        }

        var regexDataNotFound = new System.Text.RegularExpressions.Regex(
            "Specified (datasource|dataset|semantic model) document with id (.+) is not found.$"
        );
        match = regexDataNotFound.Match(ex.Message);
        if (match.Success)
        {
            return new DataNotFoundException(
                match.Groups[1].Value, match.Groups[2].Value, ex);
        }

        // Messages that match neither pattern become DataUnknownException.
        return new DataUnknownException(ex);
    }

    //
    // Private
    //

    private class RenderingStatus
    {
        public enum StatusType
        {
            Completed,
            Cancelled,
            Failed
        }

        public StatusType Status { get; set; }
        public int PageCount { get; set; }
        public bool IsLastPageReached { get; set; }
        public string Error { get; set; }
        public string StackTrace { get; set; }
        public bool IsRetrySuggested { get; set; }
    }

    private static void WriteEndingStatus(IStreamProvider streamProvider, RenderingStatus status)
    {
        // The status JSON is written as a secondary stream named "status", separate from the
        // rendered output.
        using var statusStream = streamProvider.CreateSecondaryStream("status", "application/json", "json")
            .OpenStream();
        JsonSerializer.Serialize(statusStream, status);
    }

    //
    // Fail Check Error Handler
    //
    public static async Task ReportFailCheckError(Exception exception, HttpResponse response)
    {
        response.ContentType = "application/json";
        var jsonOptions = new JsonSerializerOptions()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };
        // Known worker exceptions give 400 with their own DTO; anything else is wrapped as
        // UnknownInitException and gives 500.
        if (exception is ReportingWorkerException workerException)
        {
            response.StatusCode = 400;
            await response.WriteAsync(JsonSerializer.Serialize(
                new ReportingWorkerExceptionDTO(workerException),
                jsonOptions)
            );
        }
        else
        {
            response.StatusCode = 500;
            await response.WriteAsync(JsonSerializer.Serialize(
                new ReportingWorkerExceptionDTO(
                    new UnknownInitException(exception)
                ),
                jsonOptions)
            );
        }
    }

    //
    // Send Task Error
    //
    public static async Task TaskRespondError(Exception exception, HttpResponse response)
    {
        // Only the first inner exception of an AggregateException is checked. A non-worker
        // exception is wrapped whole, as the original exception rather than the unwrapped one.
        Exception ex1 = exception is AggregateException agg ? agg.InnerException : exception;
        ReportingWorkerException clientEx =
            ex1 is ReportingWorkerException worker ? worker : new UnknownInitException(exception);
        response.StatusCode = 400;
        // Serialized with default options, so property names keep their declared casing, unlike
        // the camel-cased bodies above.
        await response.WriteAsync(JsonSerializer.Serialize(new ReportingWorkerExceptionDTO(clientEx)));
    }
}
