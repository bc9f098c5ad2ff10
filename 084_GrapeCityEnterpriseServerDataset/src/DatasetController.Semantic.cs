/*
 * Serves semantic model queries over HTTP. Both endpoints validate the posted model, resolve the
 * semantic model document revision from storage and check the data sources it references, then
 * either run the semantic query or list the aggregate functions of its fields. Failures are raised
 * as a StreamDataHostException carrying a ready BadRequestObjectResult with a numeric errorCode,
 * which each endpoint catches and returns through WrapResult. ExecuteWithParameter binds request
 * parameters, resolving user and organization context values from the caller's claims.
 * GenerateNetStream turns a data reader into a lazily read row stream paired with field names,
 * types and aggregate functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Utils;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Streaming.Host;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Server.Dataset
{
    partial class DatasetController
    {

        /// <summary>
        /// Execute semantic model and return data.
        /// </summary>
        /// <param name="model">Post data.</param>
        /// <param name="executeSession">Document session service.</param>
        /// <returns>Json data of this semantic model. Otherwise, error object.</returns>
        [HttpPost]
        [Route("/api/semantic/data")]
        [ProducesResponseType(typeof(SemanticStreamDataResult), 200)]
        public async Task<IActionResult> QuerySemanticDataSourceData([FromBody] DataEndpointQueryModel.Semantic model, [FromServices] IExecuteSession executeSession, [FromServices] IModelEditorApi modelApi)
        {
            // Validation must come first, because GetSemanticDocEnvelopeAsync reads DatasourceId
            // and Revision without checking them.
            try
            {
                ValidateSemanticModel(model);
                var datasourceEnvelope = await GetSemanticDocEnvelopeAsync(model, executeSession);
                await ValidateRefDatasourceAsync(datasourceEnvelope, executeSession);

                var attachmentId = datasourceEnvelope.AttachmentId;
                // ExecuteSemanticQuery is not awaited, so a StreamDataHostException it throws
                // while building its result is still caught below.
                return ExecuteSemanticQuery(attachmentId, model.SemanticQuery, model, executeSession, modelApi);
            }
            catch (StreamDataHostException hostEx)
            {
                // The value of the exception's BadRequest result is re-wrapped, so the client
                // receives the error object built where the failure occurred.
                return WrapResult(hostEx.BadRequest.Value);
            }
        }

        /// <summary>
        /// Get aggregate functions info of data model's semantic fields.
        /// </summary>
        /// <param name="model">Semantic query data model.</param>
        /// <param name="docSession">Document session.</param>
        /// <returns>Json data of aggregate functions info of fields in this semantic model. Otherwise, error object.</returns>
        [HttpPost]
        [Route("/api/semantic/aggregates")]
        [ProducesResponseType(typeof(IEnumerable<KeyValuePair<string, AggregateFunction>>), 200)]
        public async Task<IActionResult> QuerySemanticDataSourceAggregateFunctionInfo([FromBody] DataEndpointQueryModel.Semantic model, [FromServices] IExecuteSession docSession, [FromServices] IModelEditorApi modelApi)
        {
            try
            {
                ValidateSemanticModel(model);
                var datasourceEnvelope = await GetSemanticDocEnvelopeAsync(model, docSession);
                await ValidateRefDatasourceAsync(datasourceEnvelope, docSession);

                var attachmentId = datasourceEnvelope.AttachmentId;
                // Same validation and document lookup as the data endpoint; only this last step
                // differs.
                return GetSemanticAggregateFunctions(attachmentId, model.SemanticQuery, docSession, modelApi);
            }
            catch (StreamDataHostException hostEx)
            {
                return WrapResult(hostEx.BadRequest.Value);
            }
        }

        /// <summary>
        /// Get the semantic model document revision.
        /// It means: can't get semantic model info when specified semantic model doc
        /// does not exist or permission denied or other reason.
        /// </summary>
        /// <param name="model">Post data.</param>
        /// <param name="docSession">Document session service.</param>
        /// <returns>Revision object of specified doc.</returns>
        /// <exception cref="StreamDataHostException">Exception object.</exception>
        private static async Task<Revision<Document>> GetSemanticDocEnvelopeAsync(
            DataEndpointQueryModel.Semantic model, IStorageSession docSession)
        {
            // Stays null when storage returns nothing or when the lookup fails with an exception
            // other than the two handled below; both paths end in the not-found error.
            Revision<Document>? envelope = null;
            try
            {
                // The document is requested for the Execute operation; a null Revision asks for
                // the latest one, which errors report as Latest.
                envelope = await docSession.GetSemanticModelAsync(
                    SemanticModelOperation.Execute,
                    new StorageDocumentId(model.DatasourceId, model.Revision));
            }
            catch (InvalidOperationException invalidOperationException)
            {
                // An InvalidOperationException from storage becomes error 1204 and carries the
                // storage message.
                throw new StreamDataHostException(
                    new BadRequestObjectResult(
                        new
                        {
                            errorCode = 1204,
                            datasourceId = model.DatasourceId,
                            revision = model.Revision.HasValue
                                ? model.Revision.Value.ToString()
                                : "Latest",
                            message = invalidOperationException.Message
                        }));
            }
            catch (NoEntityPermissionException)
            {
                // The title is looked up only to name the model in permission error 1201.
                var documentTitle = await GetDocumentTitleAsync(docSession, model.DatasourceId, model.Revision);
                throw new StreamDataHostException(
                    new BadRequestObjectResult(
                        new
                        {
                            errorCode = 1201,
                            datasourceId = model.DatasourceId,
                            revision = model.Revision.HasValue
                                ? model.Revision.Value.ToString()
                                : "Latest",
                            message = $"You have not enough permission to access semantic model '{documentTitle}'"
                        }));
            }
            catch
            {
                //ignored
            }

            // Error 1202 reports the model as not found, with the requested id and revision.
            if (envelope == null)
            {
                throw new StreamDataHostException(new BadRequestObjectResult(new
                {
                    errorCode = 1202,
                    datasourceId = model.DatasourceId,
                    revision = model.Revision.HasValue
                        ? model.Revision.Value.ToString()
                        : "Latest",
                    message = $"Specified semantic model document with id '{model.DatasourceId}' is not found."
                }));
            }

            return envelope;
        }

        /// <summary>
        /// Checks run in order and the first failure is thrown: null model 1100, empty DatasourceId
        /// 1101, empty SemanticQuery 1102, negative Revision 1103. A Revision of 0 or null passes.
        /// </summary>
        private static void ValidateSemanticModel(DataEndpointQueryModel.Semantic? model)
        {
            if (model == null)
            {
                throw new StreamDataHostException(new BadRequestObjectResult(new
                {
                    errorCode = 1100,
                    paramName = string.Empty,
                    errorMessage = "'Parameter error."
                }));
            }

            if (string.IsNullOrEmpty(model.DatasourceId))
            {
                throw new StreamDataHostException(new BadRequestObjectResult(new
                {
                    errorCode = 1101,
                    paramName = string.Empty,
                    errorMessage = "'DatasourceId' is empty."
                }));
            }

            if (string.IsNullOrEmpty(model.SemanticQuery))
            {
                throw new StreamDataHostException(new BadRequestObjectResult(new
                {
                    errorCode = 1102,
                    paramName = string.Empty,
                    errorMessage = "'SemanticQuery' is empty."
                }));
            }

            if (model.Revision.HasValue && model.Revision.Value < 0)
            {
                throw new StreamDataHostException(new BadRequestObjectResult(new
                {
                    errorCode = 1103,
                    paramName = model.Revision.Value,
                    errorMessage = "'Revision' value must be non-negative integer."
                }));
            }
        }

        /// <summary>
        /// execute with parameters
        /// </summary>
        /// <param name="command">sqlcommand</param>
        /// <param name="queryParameters">list of QueryModel.Parameter</param>
        /// <returns></returns>
        private IDataReader ExecuteWithParameter(IDbCommand command, List<DataEndpointQueryModel.Semantic.Parameter>? queryParameters)
        {
            // With no parameters the command is executed as it stands.
            if (queryParameters != null && queryParameters.Any())
            {
                foreach (var parameter in queryParameters)
                {
                    var param = command.CreateParameter();
                    // A leading @ is stripped, so @UserContext_email and UserContext_email name
                    // the same parameter.
                    var paraName = parameter.Name.TrimStart('@');
                    param.ParameterName = paraName;

                    // UserContext_ parameters take their value from the caller's claim whose type
                    // matches the rest of the name, ignoring case; for example UserContext_email
                    // reads the claim of type email.
                    if (paraName.StartsWith("UserContext_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // 12 is the length of UserContext_, and trailing spaces are trimmed from
                        // the claim name.
                        var contextParaName = paraName.Substring(12).TrimEnd();
                        var claim = User.Claims.FirstOrDefault(c => c.Type.Equals(contextParaName, StringComparison.InvariantCultureIgnoreCase));
                        // An unknown context property aborts the whole request with error 1301
                        // instead of binding a null value.
                        if (claim == null)
                        {
                            throw new StreamDataHostException(BadRequest(new
                            {
                                errorCode = 1301,
                                key = contextParaName,
                                message = "Invalid user context property used in parameters."
                            }));
                        }

                        param.Value = claim.GetClaimValue();
                    }
                    else if (paraName.StartsWith("OrganizationContext_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // 20 is the length of OrganizationContext_. The claim sought is the rest
                        // of the name prefixed with tenant$, so OrganizationContext_name reads
                        // claim tenant$name, and a missing claim gives error 1302.
                        var contextParaName = paraName.Substring(20).TrimEnd();
                        var claim = User.Claims.FirstOrDefault(c => c.Type.Equals("tenant$" + contextParaName, StringComparison.InvariantCultureIgnoreCase));
                        if (claim == null)
                        {
                            throw new StreamDataHostException(BadRequest(new
                            {
                                errorCode = 1302,
                                key = contextParaName,
                                message = "Invalid organization context property used in parameters."
                            }));
                        }

                        param.Value = claim.GetClaimValue();
                    }
                    else
                    {
                        // Other values are parsed from their text as JSON: an array such as [1,2]
                        // becomes a two-element object array of its element values, and anything
                        // else is bound as the deserialized value.
                        var parameterValue = JsonConvert.DeserializeObject(parameter.Value.ToString());
                        if (parameterValue is JArray jsonArray)
                        {
                            var newValue = new object[jsonArray.Count];
                            for (var i = 0; i < jsonArray.Count; i++)
                                newValue[i] = jsonArray[i].ToObject<object>();
                            param.Value = newValue;
                        }
                        else
                            param.Value = parameterValue;
                    }

                    command.Parameters.Add(param);
                }
            }

            // All parameters are added before execution; the returned reader is left open for the
            // caller to read.
            var reader = command.ExecuteReader();
            return reader;
        }


        /// <summary>
        /// GenerateNetStream
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="aggregateProvider"></param>
        /// <param name="finalize"></param>
        /// <returns></returns>
        private static SemanticStreamDataResult GenerateNetStream(IDataReader reader, IAggregateDataProvider aggregateProvider,
            Action finalize)
        {
            // Field metadata is read eagerly from the reader's schema, pairing each column's name
            // and type with the aggregate function the provider gives for that name.
            var fields = new List<(string, Type, AggregateFunction)>();
            var fieldCount = reader.FieldCount;
            for (var i = 0; i < fieldCount; i++)
            {
                fields.Add((reader.GetName(i), reader.GetFieldType(i), aggregateProvider.GetAggregateFunction(reader.GetName(i))));
            }
            // No rows are read here. GetData is an iterator, so the reader advances only as the
            // result enumerates it, and finalize is handed to the result alongside.
            return new SemanticStreamDataResult(fields, GetData(), finalize);

            IEnumerable<object?[]>? GetData()
            {
                while (reader.Read())
                {
                    // A new array is created for each row, so a consumer may keep earlier rows
                    // while reading later ones. Values come through GetValue, so database nulls
                    // appear as DBNull rather than null.
                    var record = new object?[fieldCount];
                    for (var i = 0; i < fieldCount; i++) record[i] = reader.GetValue(i);
                    yield return record;
                }
            }
        }
    }
}
