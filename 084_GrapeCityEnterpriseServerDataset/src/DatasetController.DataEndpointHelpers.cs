using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.Streaming.Host;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Shared helpers of the data endpoints: error results, parameter parsing and context values,
    /// and running a SQL query on a data source.
    /// </summary>
    public partial class DatasetController
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        private static readonly string _pluginAssemblyVersion = typeof(DatasetController).Assembly.GetName().Version.ToString();

        private ActionResult WrapResult(int errorCode, string parameter, string message)
        {
            return WrapResult(new
            {
                ErrorCode = errorCode,
                Parameter = parameter,
                Message = message
            });
        }

        /// <summary>
        /// The request's parameters by name; each value is JSON, and an array gives one value per
        /// element. A value that is no JSON is taken as it is.
        /// </summary>
        private (Dictionary<string, string[]> Parameters, ActionResult Error) ParseInputParameters(DataEndpointQueryModel.DataSet model, ILogger logger)
        {
            var runtimeParameters = new Dictionary<string, string>();
            var error = ParseParameters(model, runtimeParameters);
            if (error != null)
            {
                return (null, error);
            }
            if (runtimeParameters.Count == 0)
            {
                return (null, null);
            }

            var parameters = new Dictionary<string, string[]>();
            foreach (var (name, value) in runtimeParameters)
            {
                JToken token;
                try
                {
                    token = JsonConvert.DeserializeObject<JToken>(value, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                }
                catch (JsonReaderException ex)
                {
                    logger?.LogDebug(ex, "Parameter {name} is taken as plain text.", name);
                    parameters[name] = new[] { value };
                    continue;
                }
                parameters[name] = token is JArray array
                    ? array.Select(TokenText).ToArray()
                    : new[] { TokenText(token) };
            }
            return (parameters, null);

            static string TokenText(JToken token) => token == null || token.Type == JTokenType.Null
                ? null
                : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        /// <summary>
        /// A "User Context" parameter takes the current user's claims named by its value.
        /// </summary>
        private ActionResult HandleUserContextParameter(DataSetQueryParameter parameter, ref Dictionary<string, string> runtimeParameters)
        {
            var values = User.Claims
                .Where(c => c.Type.Equals(parameter.ParameterValue, StringComparison.OrdinalIgnoreCase))
                .Select(c => c.GetClaimValue())
                .ToArray();
            if (values.Length == 0)
            {
                return WrapResult(2301, parameter.ParameterValue, "Invalid user context property used in parameters.");
            }
            return SetContextParameterValue(parameter, values, runtimeParameters);
        }

        /// <summary>
        /// An "Organization Context" parameter takes the organization property named by its value,
        /// carried as the user's "tenant$" claims.
        /// </summary>
        private ActionResult HandleOrganizationContextParameter(DataSetQueryParameter parameter, ref Dictionary<string, string> runtimeParameters)
        {
            var values = User.Claims
                .Where(c => c.Type.Equals("tenant$" + parameter.ParameterValue, StringComparison.OrdinalIgnoreCase))
                .Select(c => c.GetClaimValue())
                .ToArray();
            if (values.Length == 0)
            {
                return WrapResult(2302, parameter.ParameterValue, "Invalid organization context property used in parameters.");
            }
            return SetContextParameterValue(parameter, values, runtimeParameters);
        }

        private ActionResult SetContextParameterValue(DataSetQueryParameter parameter, string[] values, Dictionary<string, string> runtimeParameters)
        {
            var rawValues = new List<object>();
            foreach (var value in parameter.IsMultivalue ? values : values.Take(1))
            {
                var (_, error, rawValue) = ConvertToJsonString(value, parameter.DataType ?? string.Empty, parameter.Name);
                if (error != null)
                {
                    return error;
                }
                rawValues.Add(rawValue);
            }
            runtimeParameters[parameter.Name] = parameter.IsMultivalue
                ? JsonConvert.SerializeObject(rawValues)
                : JsonConvert.SerializeObject(rawValues[0]);
            return null;
        }

        private void ValidateDataSourceModel(DataEndpointQueryModel.DataSource model)
        {
            if (string.IsNullOrEmpty(model?.DatasourceId))
            {
                throw new StreamDataHostException(BadRequest(new
                {
                    ErrorCode = 2100,
                    Parameter = string.Empty,
                    Message = "'DatasourceId' is empty."
                }));
            }
            if (model.Revision.HasValue && model.Revision.Value < 0)
            {
                throw new StreamDataHostException(BadRequest(new
                {
                    ErrorCode = 2101,
                    Parameter = model.Revision.Value,
                    Message = "'Revision' value must be non-negative integer."
                }));
            }
            if (string.IsNullOrWhiteSpace(model.Sql))
            {
                throw new StreamDataHostException(BadRequest(new
                {
                    ErrorCode = 2102,
                    Parameter = string.Empty,
                    Message = "'Sql' is empty."
                }));
            }
        }

        private async Task<Revision<Document>> GetDatasourceDocumentAsync(IExecuteSession executeSession, string datasourceId)
        {
            Revision<Document> envelope;
            try
            {
                envelope = await executeSession.GetAsync<Document>(datasourceId, null);
            }
            catch (NoEntityPermissionException)
            {
                throw new StreamDataHostException(BadRequest(new
                {
                    ErrorCode = 2201,
                    Parameter = datasourceId,
                    Message = "No permission to read the specified data source document."
                }));
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is EntityNotFoundException)
            {
                throw new StreamDataHostException(BadRequest(new
                {
                    ErrorCode = 2204,
                    Parameter = datasourceId,
                    Message = ex.Message
                }));
            }
            if (envelope == null || envelope.Value.DocumentType != Services.DataSourceConstants.DocumentType)
            {
                throw new StreamDataHostException(BadRequest(new
                {
                    ErrorCode = 2204,
                    Parameter = datasourceId,
                    Message = "Can't read specified data source document."
                }));
            }
            return envelope;
        }

        private async Task<DataSourceDocument> GetDatasourceModelAsync(IExecuteSession executeSession, string datasourceId)
        {
            var datasourceDoc = await executeSession.GetAttachmentContentAsync<Document, DataSourceDocument>(datasourceId);
            if (datasourceDoc == null)
            {
                throw new StreamDataHostException(BadRequest(new
                {
                    ErrorCode = 2204,
                    Parameter = datasourceId,
                    Message = "Can't read specified data source document."
                }));
            }
            return datasourceDoc;
        }

        private IActionResult ExecuteDatasourceQuery(DataSourceDocument datasourceDoc, string sql, List<DataEndpointQueryModel.DataSource.Parameter> parameters, IProviderManager providerMgr)
        {
            var (columns, rows, finalize) = RunDatasourceQuery(datasourceDoc, sql, parameters, providerMgr);
            return new StreamDataResult(columns, rows, finalize);
        }

        private IActionResult ExecuteDatasourceQueryV1(DataSourceDocument datasourceDoc, string sql, List<DataEndpointQueryModel.DataSource.Parameter> parameters, IProviderManager providerMgr)
        {
            var (columns, rows, finalize) = RunDatasourceQuery(datasourceDoc, sql, parameters, providerMgr);
            return new StreamResult(columns, rows, finalize);
        }

        /// <summary>
        /// Opens the data source's connection and runs the query; the rows are read while the
        /// result is written, and finalize closes the reader and the connection.
        /// </summary>
        private (List<(string, Type)> Columns, IEnumerable<IEnumerable<object>> Rows, Action Finalize) RunDatasourceQuery(
            DataSourceDocument datasourceDoc, string sql, List<DataEndpointQueryModel.DataSource.Parameter> parameters, IProviderManager providerMgr)
        {
            var (connection, providerInfo) = providerMgr.CreateConnection(datasourceDoc.Provider, datasourceDoc.ConnectionString);
            DbDataReader reader = null;
            try
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                var datasourceParameters = providerInfo.FuncGetDataSourceParameters?.Invoke(datasourceDoc.ConnectionString);
                reader = ExecuteWithParameter(command, parameters, datasourceParameters);
            }
            catch
            {
                reader?.Dispose();
                connection.Dispose();
                throw;
            }

            var columns = Enumerable.Range(0, reader.FieldCount).Select(i => (reader.GetName(i), reader.GetFieldType(i))).ToList();
            return (columns, ReadRows(reader), () =>
            {
                reader.Dispose();
                connection.Dispose();
            });

            static IEnumerable<IEnumerable<object>> ReadRows(DbDataReader dataReader)
            {
                while (dataReader.Read())
                {
                    var values = new object[dataReader.FieldCount];
                    dataReader.GetValues(values);
                    yield return values;
                }
            }
        }
    }
}
