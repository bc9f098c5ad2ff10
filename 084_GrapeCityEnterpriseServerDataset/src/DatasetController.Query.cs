/*
 * Answers dataset query requests. QueryCore reads the query from the URL on GET or from a JSON
 * body otherwise, and looks up the target document in the storage session. It then picks a
 * result-set data provider and an output formatter from factories, generates the result set and
 * streams it straight into the response body. Each failure along the way becomes a 400 response
 * built by BuildBadRequest, whose error code carries a resultset_ prefix and whose exception data
 * is flattened into a string dictionary. ParseQueryModel must run first, since every later check
 * reads the fields it fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Server.Dataset
{
    partial class DatasetController
    {
        /// <summary>
        /// Each check returns early with a bad request, in this order: parse failure, empty query,
        /// missing document, no provider, unsupported query type, no formatter, generation failure,
        /// formatting failure. On success the body is already written, so nothing else is returned.
        /// </summary>
        private async Task<IActionResult> QueryCore(QueryModel query, ILogger logger)
        {
            try
            {
                // Any exception from parsing, including the QueryException values ParseQueryModel
                // throws itself, is logged and handed to QueryException.Create under
                // FailedToParseParameters.
                ParseQueryModel(ref query);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Query Endpoint] Failed to parse query.");
                return BuildBadRequest(QueryException.Create(QueryException.QueryErrorCodes.FailedToParseParameters, ex));
            }

            // Semantic queries may have no query text; every other query type needs one.
            if (query.QueryType != QueryType.Semantic && string.IsNullOrEmpty(query.Query))
            {
                return BuildBadRequest(QueryException.QueryErrorCodes.QueryIsEmpty);
            }

            // Fetch returns an envelope whose Value is the document used below for the title, the
            // type and the provider lookup.
            var env = query.StorageSession.Fetch<Document>(query.DocumentId);
            if (env == null)
            {
                return BuildBadRequest(QueryException.QueryErrorCodes.DocumentNotFound);
            }

            var resultSetDataProviderFactory = query.StorageSession.Services.GetRequiredService<IResultSetDataProviderFactory>();
            // The provider is chosen from both the requested DataProvider and the fetched
            // document; null means no provider handles this document type.
            var dataProvider = resultSetDataProviderFactory.GetDataProvider(query.DataProvider, env.Value);
            if (dataProvider == null)
            {
                return BuildBadRequest(QueryException.UnsupportedDocumentType(env.Value.Title, env.Value.DocumentType));
            }
            else if (!dataProvider.SupportQuery(query.QueryType))
            {
                return BuildBadRequest(QueryException.UnsupportedQueryType(dataProvider.DataProviderName, query.QueryType));
            }

            var resultSetFormatterFactory = query.StorageSession.Services.GetRequiredService<IResultSetFormatterFactory>();
            var formatter = resultSetFormatterFactory.GetFormatter(query.Format);
            if (formatter == null)
            {
                return BuildBadRequest(QueryException.UnsupportedResultFormatType(query.Format));
            }

            QueryResultModel resultSet;
            try
            {
                // GenerateInfo gathers everything the provider needs, including the caller's
                // claims and the row limit and missing-parameter handling taken from the parsed
                // options.
                var info = new GenerateInfo
                {
                    DocumentId = query.DocumentId,
                    DocumentTitle = env.Value.Title,
                    Parameters = query.QueryParameters,
                    QueryType = query.QueryType,
                    Query = query.Query,
                    Session = query.StorageSession,
                    UserClaims = HttpContext.User.Claims,
                    MissParameterHandle = query.Options.MissParameterHandle,
                    RowLimit = query.Options.RowLimit
                };
                // Passing RequestAborted lets a client disconnect cancel generation; that surfaces
                // as OperationCanceledException and maps to the OperationCanceled code without
                // logging.
                resultSet = await dataProvider.GenerateAsync(info, HttpContext.RequestAborted);
            }
            catch (OperationCanceledException)
            {
                return BuildBadRequest(QueryException.Create(QueryException.QueryErrorCodes.OperationCanceled, null));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Query Endpoint] Failed to execute query.");
                return BuildBadRequest(QueryException.Create(QueryException.QueryErrorCodes.GenerateResultSetFailed, ex));
            }

            // The result set is registered for disposal with the response, so it stays alive while
            // the formatter streams it and is released after the response completes.
            HttpContext.Response.RegisterForDispose(resultSet);
            try
            {
                // Headers are added before the body is written, because once FormatAsync starts
                // writing, the response has started and its headers can no longer be changed.
                formatter.AddFormatHeader(Response);
                await formatter.FormatAsync(resultSet, HttpContext.Response.Body, query.Options, HttpContext.RequestAborted);
            }
            catch (OperationCanceledException)
            {
                return BuildBadRequest(QueryException.Create(QueryException.QueryErrorCodes.OperationCanceled, null));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Query Endpoint] Failed to format query result.");
                return BuildBadRequest(QueryException.Create(QueryException.QueryErrorCodes.FormatResultSetFailed, ex));
            }

            // The formatter has already written the payload, so no further content is produced.
            return new EmptyResult();
        }

        /// <summary>
        /// Fills the query model from the request: GET reads the query string, and every other
        /// method reads the body as one JSON object. Errors are thrown as exceptions, not returned.
        /// </summary>
        private void ParseQueryModel(ref QueryModel queryModel)
        {
            if (Request.Method.ToUpper() == "GET")
            {
                // A GET with no query string at all is rejected before any parsing.
                if (!Request.QueryString.HasValue)
                {
                    throw QueryException.Create(QueryException.QueryErrorCodes.ParametersIsEmpty, null);
                }

                var qs = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(Request.QueryString.Value);

                if (qs.TryGetValue("query", out var queryStr))
                {
                    // Only the first value of a repeated key is used; for example query=a&query=b
                    // sets a.
                    queryModel.SetQuery(queryStr.FirstOrDefault());
                }

                if (qs.TryGetValue("queryType", out var queryTypeStr))
                {
                    queryModel.SetQueryType(queryTypeStr.FirstOrDefault());
                }

                if (qs.TryGetValue("format", out var formatStr))
                {
                    queryModel.SetFormat(formatStr.FirstOrDefault());
                }

                // When a key is absent, TryGetValue leaves the StringValues at its default, so
                // FirstOrDefault yields null and SetOptions receives null for that option.
                qs.TryGetValue("UnknownTypeHandle", out var unknownTypeStr);
                qs.TryGetValue("MissParameterHandle", out var missParameterStr);
                qs.TryGetValue("RowLimit", out var rowLimitStr);
                queryModel.SetOptions(
                    unknownTypeStr.FirstOrDefault(),
                    missParameterStr.FirstOrDefault(),
                    rowLimitStr.FirstOrDefault()
                    );
                // Keys beginning with $ become query parameters with all their values kept and the
                // leading $ removed; for example $region=East&$region=West gives parameter region
                // with values East and West.
                queryModel.SetQueryParameters(qs.Where(p => p.Key.StartsWith('$')).Select(p => new KeyValuePair<string, string[]>(p.Key.TrimStart('$'), p.Value)));
            }
            else
            {
                // The whole body is loaded into a JObject; a payload that is not valid JSON is
                // reported as UnrecognizedPayloadFormat.
                using (var basereader = new StreamReader(Request.Body))
                {
                    using (var reader = new JsonTextReader(basereader))
                    {
                        JObject jObject;
                        try
                        {
                            jObject = JObject.Load(reader);
                        }
                        catch (JsonReaderException je)
                        {
                            throw QueryException.Create(QueryException.QueryErrorCodes.UnrecognizedPayloadFormat, je);
                        }

                        foreach (var keyValuePair in jObject)
                        {
                            var key = keyValuePair.Key;
                            var value = keyValuePair.Value;
                            // Keys are upper-cased, so QueryType, querytype and QUERYTYPE all
                            // reach the same case; keys that match no case are ignored.
                            switch (key?.ToUpper())
                            {
                                case "QUERY":
                                    var query = value.Value<string>();
                                    queryModel.SetQuery(query);
                                    break;
                                case "QUERYTYPE":
                                    var queryType = value.Value<string>();
                                    queryModel.SetQueryType(queryType);
                                    break;
                                case "FORMAT":
                                    var format = value.Value<string>();
                                    queryModel.SetFormat(format);
                                    break;
                                case "OPTIONS":
                                    // Each option is read from the nested options object; an
                                    // absent option comes back as null.
                                    var unknownTypeHandle = value.Value<string>("UnknownTypeHandle");
                                    var missParameterHandle = value.Value<string>("MissParameterHandle");
                                    var rowLimit = value.Value<string>("RowLimit");
                                    queryModel.SetOptions(unknownTypeHandle, missParameterHandle, rowLimit);
                                    break;
                                // The parameters key that is accepted depends on the DataProvider
                                // already set on the model: DatasetParameters for Dataset, and
                                // DataSourceParameters for DataSource or DataModel. The other key
                                // falls to default and is ignored.
                                case "DATASETPARAMETERS" when queryModel.DataProvider == DataProvider.Dataset:
                                case "DATASOURCEPARAMETERS" when queryModel.DataProvider == DataProvider.DataSource || queryModel.DataProvider == DataProvider.DataModel:
                                    if (value is JObject o)
                                    {
                                        // Each property becomes a name and string value pair; for
                                        // example {year: 2020} gives year with value 2020 as text.
                                        var parameters = o.Properties().Select(p => new KeyValuePair<string, string>(p.Name, p.Value.Value<string>()));
                                        queryModel.SetQueryParameters(parameters);
                                    }
                                    else
                                    {
                                        // A parameters value that is not a JSON object, such as an
                                        // array, is rejected with its key and raw text.
                                        throw QueryException.ParameterValueFormatError(key, value.ToString());
                                    }

                                    break;
                                default:
                                    //nothing to do
                                    break;
                            }
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Wraps a bare error code in a QueryException so both overloads share one response shape.
        /// </summary>
        private BadRequestObjectResult BuildBadRequest(QueryException.QueryErrorCodes errorCode)
        {
            return BuildBadRequest(new QueryException(errorCode));
        }

        private BadRequestObjectResult BuildBadRequest(Exception capturedException)
        {
            // Exceptions that are not QueryException are wrapped with code UnexpectedException,
            // keeping their message under the data key exmsg and the original exception as the
            // inner exception.
            var rse = capturedException as QueryException ?? new QueryException(QueryException.QueryErrorCodes.UnexpectedException, "exmsg", capturedException.Message, capturedException);
            // Exception Data entries become a string-keyed dictionary of string values, with null
            // values staying null.
            var errordatadict = rse.Data.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => rse.Data[k]?.ToString());
            // The content type is changed only while the response has not started, since a started
            // response's headers are fixed; that is the case when formatting fails partway through
            // writing the body.
            if (!this.Response.HasStarted)
            {
                if (string.IsNullOrEmpty(this.Response.ContentType) || !this.Response.ContentType.Equals("application/json"))
                {
                    this.Response.ContentType = "application/json";
                }
            }
            // The reported code is the exception's ErrorCode with a resultset_ prefix.
            return BadRequest(new BadRequstResult { ErrorCode = $"resultset_{rse.ErrorCode}", ErrorDataDict = errordatadict, InnerError = (InnerError)rse.InnerException });
        }
    }
}
