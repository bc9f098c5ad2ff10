/*
 * Serves the reporting GraphQL queries by forwarding each one as an HTTP request to the server's
 * internal REST API, then turning the JSON reply into the field's result. The request goes through
 * the IHttpLoopback2 service taken from the query's own services. The version query makes no call,
 * while report info, parameter values and job status each build their URL from an argument escaped
 * by EscapePathSegment. A non-success reply becomes an ExecutionError carrying the text of the
 * deserialized ReportingPluginExceptionDTO, so GraphQL reports it as a field error. Most fields
 * share this flow through RedirectToInternalApi, and reportInfo repeats it inline.
 */
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.LongRunningTask;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Rendering;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Reports;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Services;
using System.Text;
using System.Text.Json;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi
{
    /// <summary>
    /// Root query type: every field is registered in the constructor, and each resolver gets the
    /// per-request services from its resolve context.
    /// </summary>
    public class PublicApiQuery : ObjectGraphType
    {
        public PublicApiQuery()
        {
            Name = "ReportingQuery";

            // The resolved value is the plain version string of this plugin's assembly, which
            // ReportingInfoType then exposes as its Version field.
            Field<ReportingInfoType>("reportingInfo",
                resolve: context =>
                {
                    string version = typeof(PublicApiQuery).Assembly.GetName().Version!.ToString();
                    return version;
                });

            FieldAsync<ReportInfoType>("reportInfo",
                arguments: new QueryArguments(new QueryArgument<StringGraphType> { Name = "reportId" }),
                resolve: async context =>
                {
                    string reportId = context.GetArgument<string>("reportId");
                    var httpLoopback = context.GetQueryContext().Services!.GetService(typeof(IHttpLoopback2)) as IHttpLoopback2;
                    // EscapePathSegment encodes reserved characters, so an id such as "a/b"
                    // becomes "a%2Fb" and stays a single path segment.
                    var innerResponse = await httpLoopback!.SendAsync(new HttpRequestMessage(HttpMethod.Get, $"api/reporting/reports/{EscapePathSegment(reportId)}/info"), HttpCompletionOption.ResponseContentRead);

                    // The body is read before the status check because both the error path and the
                    // success path deserialize it.
                    var json = await innerResponse.Content.ReadAsStringAsync();
                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                    if (!innerResponse.IsSuccessStatusCode)
                    {
                        var exception = JsonSerializer.Deserialize<ReportingPluginExceptionDTO>(json, options);
                        // Falls back to the HTTP reason phrase when the body deserializes to null;
                        // a body that is not JSON makes Deserialize throw a JsonException instead.
                        throw new ExecutionError(exception?.ToString() ?? innerResponse.ReasonPhrase);
                    }

                    var reportInfo = JsonSerializer.Deserialize<ReportInfoPayload>(json, options);
                    return reportInfo;
                }
            );

            FieldAsync<ReportParameterValuesResponseType>("reportParameterValues",
                arguments: new QueryArguments(new QueryArgument<StringGraphType> { Name = "reportId" },
                                              new QueryArgument<ReportParameterValueRequestInputType> { Name = "parameterRequest" }),
                resolve: async context =>
                {
                    string reportId = context.GetArgument<string>("reportId");
                    ReportParameterValueRequestDTO parameterRequest = context.GetArgument<ReportParameterValueRequestDTO>("parameterRequest");

                    // Reshapes the GraphQL input into the internal API's request: the requested
                    // names become an array, and each value list is boxed to object[] under its
                    // parameter name; a repeated key makes ToDictionary throw.
                    var request = new ParameterValidationRequest
                    {
                        Request = parameterRequest.Request.ToArray(),
                        Values = parameterRequest.Values.ToDictionary(mdi => mdi.Key, mdi => mdi.Value.Cast<object>().ToArray()),
                    };

                    var resultDictionary = await RedirectToInternalApi<Dictionary<string, ParameterValidationResult>>(
                                                        context,
                                                        HttpMethod.Post, $"api/reporting/reports/{EscapePathSegment(reportId)}/values",
                                                        request, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    // The internal API answers with a map keyed by parameter name, which is
                    // flattened to one DTO per entry, e.g. {"p1": r} becomes [{ParameterName:
                    // "p1", ValidationResult: r}].
                    return resultDictionary.Select(kvp => new ParameterValidationResultDTO
                    {
                        ParameterName = kvp.Key,
                        ValidationResult = kvp.Value
                    }).ToList();
                }
            );

            FieldAsync<LRTJobStatusType>("job",
                arguments: new QueryArguments(new QueryArgument<StringGraphType> { Name = "jobId" }),
                resolve: async context =>
                {
                    // Escaped once here and reused for the status, result and error URLs.
                    string jobId = EscapePathSegment(context.GetArgument<string>("jobId"));
                    // Web defaults read camelCase property names case-insensitively.
                    var status = await RedirectToInternalApi<LRTStatusPayload>(context, HttpMethod.Get, $"api/job/{jobId}", null, new(JsonSerializerDefaults.Web));

                    // The resolver returns a (status, documentId, error) tuple; only the two
                    // finished states need a second call, to fetch either the document id or the
                    // failure details.
                    switch (status.Status)
                    {
                        case LRTJobStatus.Running:
                            return (status, (string)null, (string)null);
                        case LRTJobStatus.ResultReady:
                            var result = await RedirectToInternalApi<RenderStatusPayload>(context, HttpMethod.Get, $"api/job/{jobId}/result", null, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                            return (status, result.DocumentId, result.Error);
                        case LRTJobStatus.JobFailed:
                            // throwIfError is off, so the error body is still deserialized when
                            // this call itself returns a non-success status.
                            var ex = await RedirectToInternalApi<ReportingPluginExceptionDTO>(context, HttpMethod.Get, $"api/job/{jobId}/error", null, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }, throwIfError: false);
                            return (status, (string)null, ex.ToString());
                    }

                    // Any status other than Running, ResultReady or JobFailed is reported as a missing
                    // job.
                    throw new ExecutionError("Job not found");
                }
            );

        }


        /// <summary>
        /// Percent-encodes an identifier so it fits in one URL path segment, and null becomes an
        /// empty segment. EscapeDataString leaves "." and ".." unchanged, and URL resolution would
        /// treat them as dot segments and move the request to another path, so they are rejected.
        /// </summary>
        private static string EscapePathSegment(string? value)
        {
            string escaped = Uri.EscapeDataString(value ?? string.Empty);
            if (escaped == "." || escaped == "..")
                throw new ExecutionError("Invalid identifier");
            return escaped;
        }

        /// <summary>
        /// Sends a request through the loopback service and deserializes the JSON reply as T with
        /// the given options. A non-null payload is serialized with default options as a UTF-8 JSON
        /// body. With throwIfError set, a non-success status becomes an ExecutionError built the
        /// same way as in reportInfo; without it, the reply is deserialized as T whatever the
        /// status.
        /// </summary>
        private async Task<T> RedirectToInternalApi<T>(IResolveFieldContext<object?> context, HttpMethod method, string uri, object? payload, JsonSerializerOptions options, bool throwIfError = true)
        {
            var httpLoopback = context.GetQueryContext().Services!.GetService(typeof(IHttpLoopback2)) as IHttpLoopback2;

            var innerRequestMessage = new HttpRequestMessage(method, uri);
            if (payload != null) innerRequestMessage.Content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");

            var innerResponse = await httpLoopback!.SendAsync(innerRequestMessage, HttpCompletionOption.ResponseContentRead);

            var json = await innerResponse.Content.ReadAsStringAsync();
            if (throwIfError && !innerResponse.IsSuccessStatusCode)
            {
                var exception = JsonSerializer.Deserialize<ReportingPluginExceptionDTO>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                throw new ExecutionError(exception?.ToString() ?? innerResponse.ReasonPhrase);
            }

            var result = JsonSerializer.Deserialize<T>(json, options);
            return result;
        }
    }
}
