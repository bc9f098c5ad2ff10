/*
 * Runs an Elasticsearch query DSL text as an ADO.NET command. On execution, @name placeholders in
 * the command text are replaced with JSON literals built from the parameters. The resulting text
 * is deserialized by the NEST serializer into a search request and sent with the connection's
 * client. The response is checked for validity, resolved into a table and returned as a data
 * reader. ExecuteNonQuery and ExecuteScalar return -1 without sending anything, and transactions,
 * preparation and cancellation do nothing.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal;
using Nest;
using System.Linq;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Collections;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal
{
    public class ElasticSearchDSLCommand : DbCommand
    {
        private ElasticSearchDSLConnection _parentConnection;
        private int _commandTimeoutInSeconds;
        private readonly DbParameterCollection _dbParameterCollection = new GCDbParameterCollection();

        private ElasticClient _esClient;

        private string _commandText = string.Empty;
        /// <summary>
        /// A placeholder is @ followed by a letter or underscore and at most 31 more word
        /// characters. A longer name is matched only up to that length, so the match equals no
        /// parameter name and is left in the text as is.
        /// </summary>
        private const string PARAMETER_PATTERN = @"@[a-zA-Z_]\w{0,31}";
        private static readonly Regex _parameter_regex = new Regex(PARAMETER_PATTERN, RegexOptions.Compiled);
        
        public ElasticSearchDSLCommand()
        {
        }

        public ElasticSearchDSLCommand(ElasticSearchDSLConnection parentConnection, ElasticClient esClient)
        {
            _parentConnection = parentConnection;
            _esClient = esClient;
        }


        /// <summary>
        /// Any deserialization failure becomes a GcException that carries the text after parameter
        /// substitution and the underlying message, so the error shows the exact JSON that failed
        /// to parse.
        /// </summary>
        private ISearchRequest ParseQuery(string text)
        {
            try
            {
                return _esClient.RequestResponseSerializer.Deserialize<ISearchRequest>(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            }
            catch (Exception ex)
            {                
                throw new GcException(GcErrorCode.ES_ParseQueryError, ex)
                    .AddInfo("commandtext", text)
                    .AddInfo("ErrorMessage", ex.Message);
            }
        }
        #region overide property

        public override string CommandText
        {
            get
            {
                return _commandText;
            }
            set
            {
                _commandText = value;
            }
        }
        public override int CommandTimeout
        {
            get
            {
                return _commandTimeoutInSeconds;
            }
            // A negative timeout is stored as its absolute value, so -30 becomes 30.
            set
            {
                _commandTimeoutInSeconds = Math.Abs(value);
            }
        }
        public override CommandType CommandType
        {
            get
            {
                return CommandType.Text;
            }
            // The setter ignores its value, so the command type always reads back as Text.
            set
            {
            }
        }
        public override bool DesignTimeVisible
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        public override UpdateRowSource UpdatedRowSource
        {
            get
            {
                return UpdateRowSource.None;
            }
            set
            {
            }
        }
        protected override DbConnection DbConnection
        {
            get
            {
                return _parentConnection;
            }
            set
            {
                _parentConnection = (ElasticSearchDSLConnection)value;
            }
        }
        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                return _dbParameterCollection;
            }
        }
        /// <summary>
        /// Transactions are not supported here: the getter returns null and the setter ignores its
        /// value.
        /// </summary>
        protected override DbTransaction DbTransaction
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        #endregion

        #region Override function
        public override void Cancel()
        {
        }

        /// <summary>
        /// Neither this method nor ExecuteScalar contacts the server; both return -1.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            return -1;
        }

        public override Object ExecuteScalar()
        {
            return -1;
        }

        public override void Prepare()
        {
        }
        #endregion

        #region create param method
        protected override DbParameter CreateDbParameter()
        {
            return new GCDbParameter();
        }

        #endregion

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteNativeQuery();
        }

        /// <summary>
        /// The order matters. Substitution comes first so the parser sees literal values.
        /// Validation comes before resolving so that an error response is never read as data.
        /// </summary>
        private DbDataReader ExecuteNativeQuery()
        {
            var text = BuildNativeQueryString(_commandText, Parameters?.Cast<GCDbParameter>());
            // The client of the connection as it is now, so a command given its connection later
            // or made before Open has one.
            _esClient = _parentConnection?.EsClient ?? _esClient;
            var request = ParseQuery(text);
            var response = SendRequest(_esClient, request);
            ValidateDetectorResponse(response);
            return ParseValidResponse(request, response).ToTableContext().ToDbDataReader();
        }

        private Common.SqlExecutor.SourceTable ParseValidResponse(ISearchRequest request, ISearchResponse<Dictionary<string, object>> response)
        {
            var resolver = new AggregateResolver(_esClient);
            return resolver.ResolveResponse(request, response, null);
        }

        /// <summary>
        /// A search that throws no exception can still come back invalid, for example with a
        /// server-side error. That case is raised here with the server error text.
        /// </summary>
        private void ValidateDetectorResponse(ISearchResponse<Dictionary<string, object>> response)
        {
            if (!response.IsValid)
            {
                throw new GcException(GcErrorCode.ES_EsServerErrorMessage)
                    .AddInfo("ServerError", response.ServerError?.ToString());
            }
        }
        

        /// <summary>
        /// Exceptions thrown while sending are wrapped as ES_SendRequestError, with the original
        /// kept as the inner exception.
        /// </summary>
        private ISearchResponse<Dictionary<string, object>> SendRequest(ElasticClient client, ISearchRequest request)
        {
            try
            {
                return client.Search<Dictionary<string, object>>(request);
            }
            catch (Exception ex)
            {
                throw new GcException(GcErrorCode.ES_SendRequestError, innerException: ex);
            }
        }

        /// <summary>
        /// Parameters are keyed by their names exactly as given. Because each regex match includes
        /// the @, a name must include the leading @ to be found. Two parameters with the same name
        /// make Dictionary.Add throw.
        /// </summary>
        private string BuildNativeQueryString(string queryDsl, IEnumerable<GCDbParameter> parameters)
        {
            var paramDic = new Dictionary<string, object>();
            foreach (var item in parameters)
            {
                paramDic.Add(item.ParameterName, ConvertGCDbParameter(item));
            }

            // Each match is replaced by its parameter's JSON literal, and unknown names stay in
            // the text unchanged. For example, {"term":{"user":@user}} with @user = abc gives
            // {"term":{"user":"abc"}}. Placeholders therefore go unquoted in the DSL, because the
            // conversion adds the quotes.
            return _parameter_regex.Replace(queryDsl, match =>
            {
                var name = match.Groups[0].Value;
                if (paramDic.Keys.Contains(name))
                {
                    return string.Join(",", paramDic[name]);
                }

                return name;
            });
        }

        private static string EscapeJsonString(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Returns the JSON literal for one parameter value. Every value is quoted except numbers.
        /// </summary>
        private string ConvertGCDbParameter(GCDbParameter p)
        {
            string FormatDate(object value)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd");
            }

            string FormatDateTime(object value)
            {
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss");
            }


            // Null and DBNull become the quoted string "null", not the JSON null literal.
            if (p.Value == null || p.Value == System.DBNull.Value)
            {
                return "\"null\"";
            }

            switch (p.DbType)
            {
                case DbType.Boolean:
                    // Booleans are quoted and lowercased, so true becomes "true".
                    return $"\"{p.Value.ToString().ToLower()}\"";
                // The Date and DateTime cases cast the value to DateTime, so the value must be a
                // boxed DateTime for these types. Date drops the time of day, while the other
                // cases keep hours, minutes and seconds but no fraction or offset.
                case DbType.Date:
                    return $"\"{(FormatDate(p.Value))}\"";
                case DbType.DateTime:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                    return $"\"{(FormatDateTime(p.Value))}\"";
                default:
                    break;

            }


            // Numbers go out unquoted via ToString, which uses the invariant culture's decimal
            // separator.
            if (GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.DataTypeHelper.IsNumericType(p.Value.GetType()))
            {
                return Convert.ToString(p.Value, CultureInfo.InvariantCulture);
            }

            // Any other value is quoted after its backslashes and double quotes are escaped, so a
            // quote inside the text becomes \" in the output.
            return string.Format("\"{0}\"", EscapeJsonString(Convert.ToString(p.Value)));
        }
    }
}
