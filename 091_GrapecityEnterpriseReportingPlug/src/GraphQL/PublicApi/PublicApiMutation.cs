/*
 * Exposes reporting operations as GraphQL mutations whose resolvers forward each request to the
 * in-process reporting HTTP api through the IHttpLoopback2 service. Each resolver reads its
 * arguments, builds a relative api route with every identifier passed through PathSegment, and
 * sends a JSON body. The export mutations go through RedirectToInternalApi, which turns a
 * non-success response into an ExecutionError and otherwise deserializes the body into the result
 * type. The render and closeDocument resolvers call the loopback themselves, because they read the
 * Location header or only the status code instead of a JSON body.
 */
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Reporting.Plugin.Services;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net.Http;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Export;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi
{
    /// <summary>
    /// Defines the <see cref="PublicApiMutation" />.
    /// </summary>
    public class PublicApiMutation : ObjectGraphType
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PublicApiMutation"/> class.
        /// </summary>
        public PublicApiMutation()
        {
            // This is the type name GraphQL publishes in the schema for these mutations.
            Name = "ReportingPublicApiMutation";

            // Exports a stored report straight to the requested extension, with the schema
            // enforcing that all three arguments are present.
            FieldAsync<ExportResultType>(
                "exportReport",
                arguments: new QueryArguments
                {
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "reportId" },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "exportExtension" },
                    new QueryArgument<NonNullGraphType<RenderPayloadInput>> { Name = "renderPayload" },
                },
                resolve: async context =>
                {
                    var reportId = context.GetArgument<string>("reportId");
                    var exportType = context.GetArgument<string>("exportExtension");
                    var renderPayloadDTO = context.GetArgument<RenderPayloadInputDTO>("renderPayload");
                    // The input DTO is converted into the RenderPayload model that the internal
                    // export endpoint takes as its JSON body.
                    var renderPayload = renderPayloadDTO.Parse();

                    // Skip Authentication -> Redirect to internal api
                    var result = await RedirectToInternalApi<ExportResultPayload>(context,
                        HttpMethod.Post,
                        $"api/reporting/export/{PathSegment(reportId)}/{PathSegment(exportType)}",
                        renderPayload);

                    return result;
                });


            // Exports a report with a stored export setting template, which may be chosen by id or
            // by name.
            FieldAsync<ExportResultType>(
                "exportTemplate",
                arguments: new QueryArguments
                {
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "reportId" },
                    new QueryArgument<NonNullGraphType<RenderPayloadInput>> { Name = "renderPayload" },
                    new QueryArgument<StringGraphType>{ Name = "exportSettingTemplateId" },
                    new QueryArgument<StringGraphType>{ Name = "exportSettingTemplateName" },
                },
                resolve: async context =>
                 {
                     var reportId = context.GetArgument<string>("reportId");
                     var exportSettingTemplateId = context.GetArgument<string>("exportSettingTemplateId");
                     var exportSettingTemplateName = context.GetArgument<string>("exportSettingTemplateName");
                     var ExportSettingTemplateService = context.GetQueryContext().Services.GetService<IExportSettingTemplateService>();

                     // A given id is kept only if it matches a template case-insensitively and
                     // that template's TargetPlaces includes the API flag; otherwise it becomes
                     // null.
                     if (!string.IsNullOrEmpty(exportSettingTemplateId))
                     {
                         exportSettingTemplateId = ExportSettingTemplateService.Get()
                             .Where(t => t.Id.Equals(exportSettingTemplateId, StringComparison.OrdinalIgnoreCase)
                                         && (t.TargetPlaces & Collections.TargetPlaces.API) == Collections.TargetPlaces.API)
                             .FirstOrDefault()?.Id;
                     }
                     // The name is used only when the id lookup produced nothing, so an id that
                     // names no API template still falls back to the name.
                     if (!string.IsNullOrEmpty(exportSettingTemplateName) && string.IsNullOrEmpty(exportSettingTemplateId))
                     {
                         exportSettingTemplateId = ExportSettingTemplateService.Get()
                              .Where(t => t.ExportName.Equals(exportSettingTemplateName, StringComparison.OrdinalIgnoreCase)
                                          && (t.TargetPlaces & Collections.TargetPlaces.API) == Collections.TargetPlaces.API)
                              .FirstOrDefault()?.Id;
                     }

                     // Both lookups failing, or neither argument being given, ends the mutation
                     // before any render payload is parsed or any request is sent.
                     if (string.IsNullOrEmpty(exportSettingTemplateId))
                     {
                         throw new ExecutionError("ExportSettingTemplate not found");
                     }

                     var renderPayloadDTO = context.GetArgument<RenderPayloadInputDTO>("renderPayload");
                     var renderPayload = renderPayloadDTO.Parse();

                     // Skip Authentication -> Redirect to internal api
                     var result = await RedirectToInternalApi<ExportResultPayload>(context, HttpMethod.Post, $"api/reporting/exportTemplate/{PathSegment(reportId)}/{PathSegment(exportSettingTemplateId)}/true",
                         renderPayload);

                     return result;

                 });

            // Starts rendering a report and returns the id of the resulting document, which
            // exportDocument and closeDocument take as documentId.
            FieldAsync<RenderingStartedResponse>(
                "render",
                arguments: new QueryArguments
                {
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "reportId" },
                    new QueryArgument<NonNullGraphType<RenderPayloadInput>> { Name = "renderPayload" },
                },
                resolve: async context =>
                 {
                     var reportId = context.GetArgument<string>("reportId");

                     var renderPayloadDTO = context.GetArgument<RenderPayloadInputDTO>("renderPayload");
                     var renderPayload = renderPayloadDTO.Parse();

                     var httoLoopback = context.GetQueryContext().Services.GetService(typeof(IHttpLoopback2)) as IHttpLoopback2;
                     // This call bypasses RedirectToInternalApi, so a failed render is turned into
                     // the internal error message here before the Location header is read.
                     var innerResponse = await httoLoopback.SendAsync(
                         new HttpRequestMessage(HttpMethod.Post, $"api/reporting/reports/{PathSegment(reportId)}/render?snapshotOnly=true")
                         {
                             Content = new StringContent(JsonSerializer.Serialize<RenderPayload>(renderPayload), Encoding.UTF8, "application/json"),
                         }, HttpCompletionOption.ResponseContentRead);
                     // The body is read only on failure, and an error body that deserializes to
                     // null falls back to the response reason phrase.
                     if (!innerResponse.IsSuccessStatusCode)
                     {
                         var innerContent = await innerResponse.Content.ReadAsStringAsync();
                         var ex = JsonSerializer.Deserialize<ReportingPluginExceptionDTO>(innerContent, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                         throw new ExecutionError(ex?.ToString() ?? innerResponse.ReasonPhrase);
                     }
                     // The id is the final path segment of the Location header, so a header of
                     // "a/b/c" yields "c".
                     var id = innerResponse.Headers.Location.OriginalString.Split('/').Last();
                     return id;
                 });


            // Exports an already rendered document. All arguments are optional in the schema, so a
            // missing renderPayload gives null actions and settings instead of an error.
            FieldAsync<ExportResultType>(
                "exportDocument",
                arguments: new QueryArguments
                {
                    new QueryArgument<StringGraphType> { Name = "documentId" },
                    new QueryArgument<StringGraphType> { Name = "exportExtension" },
                    new QueryArgument<RenderSnapshotPayloadInput> { Name = "renderPayload" },
                },
                resolve: async context =>
                 {
                     var documentId = context.GetArgument<string>("documentId");
                     var exportType = context.GetArgument<string>("exportExtension");
                     var renderPayloadDTO = context.GetArgument<RenderPayloadInputDTO>("renderPayload");
                     // The null-conditional call keeps a missing renderPayload from throwing.
                     var renderPayload = renderPayloadDTO?.Parse();

                     var httpLoopback = context.GetQueryContext().Services.GetService(typeof(IHttpLoopback2)) as IHttpLoopback2;
                     // The route uses the escaped documentId, while ResourceRootURI in the body
                     // carries the raw value as given.
                     var Result = await RedirectToInternalApi<ExportResultPayload>(context, HttpMethod.Post, $"api/reporting/session/{PathSegment(documentId)}/export/{PathSegment(exportType)}",
                         new RenderSnapshotPayload()
                         {
                             ResourceRootURI = documentId,
                             InteractiveActions = renderPayload?.InteractiveActions,
                             Settings = renderPayload?.Settings,
                         });

                     return Result;
                 });

            // Closes a rendered document and reports the outcome as a boolean instead of raising
            // an ExecutionError.
            FieldAsync<BooleanGraphType>(
                 "closeDocument",
                 arguments: new QueryArguments
                 {
                     new QueryArgument<StringGraphType> { Name = "documentId" },
                 },
                 resolve: async context =>
                 {
                     var documentId = context.GetArgument<string>("documentId");

                     var httpLoopback = context.GetQueryContext().Services.GetService(typeof(IHttpLoopback2)) as IHttpLoopback2;
                     var reqMsg = new HttpRequestMessage(HttpMethod.Post, $"api/reporting/session/{PathSegment(documentId)}/close");
                     var response = await httpLoopback.SendAsync(reqMsg, HttpCompletionOption.ResponseContentRead);
                     // The response body is not inspected, so any non-success status simply yields
                     // false.
                     return response.IsSuccessStatusCode;
                 });

        }

        /// <summary>
        /// Encodes a value for use as a single path segment of an internal api uri.
        /// </summary>
        private static string PathSegment(string value)
        {
            // EscapeDataString leaves "." and ".." unchanged, and in a relative route they would
            // act as dot segments that move to another path level, so they are rejected.
            if (value == "." || value == "..")
                throw new ExecutionError("Invalid identifier");
            // Reserved characters are percent-encoded, so "a/b c" becomes "a%2Fb%20c" and stays
            // one segment; a null value becomes an empty segment.
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// Sends the request to the internal reporting api and deserializes its response.
        /// </summary>
        private async Task<T> RedirectToInternalApi<T>(IResolveFieldContext<object> context, HttpMethod method, string uri, object payload)
        {
            // The loopback is resolved from the request's service provider on each call instead of
            // being held by this graph type.
            var httoLoopback = context.GetQueryContext().Services.GetService(typeof(IHttpLoopback2)) as IHttpLoopback2;
            var httpRequestMessage = new HttpRequestMessage(method, uri);
            // A null payload sends the request with no body.
            if (payload != null)
                httpRequestMessage.Content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");

            var innerResponse = await httoLoopback.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead);
            // The body is read before the status check because both the error path and the success
            // path deserialize it.
            var innerContent = await innerResponse.Content.ReadAsStringAsync();

            // Case-insensitive matching lets camelCase JSON from the api bind to PascalCase
            // properties.
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

            if (!innerResponse.IsSuccessStatusCode)
            {
                // On failure the body is read as a reporting exception DTO, and its string form
                // becomes the GraphQL error message.
                var ex = JsonSerializer.Deserialize<ReportingPluginExceptionDTO>(innerContent, options);
                var msg = ex?.ToString() ?? innerResponse.ReasonPhrase;
                throw new ExecutionError(msg);
            }

            // On success the whole body becomes T, which every caller here sets to
            // ExportResultPayload.
            var exportResult = JsonSerializer.Deserialize<T>(innerContent, options);
            return exportResult;
        }
    }
}
