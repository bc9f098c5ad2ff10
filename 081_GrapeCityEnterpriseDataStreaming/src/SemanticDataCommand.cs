/*
 * Runs semantic queries against a remote HTTP service as an ADO.NET command. ExecuteDbDataReader
 * builds a JSON body from the connection settings, CommandText and parameters. It posts that body
 * to the data endpoint and wraps the response stream in a SemanticDataRowStreamReader. Only one
 * reader may be open per command; _inUse tracks this and is cleared by the reader's OnClosed event
 * or by Cancel. Aggregate-function info for each field is cached per CommandText, filled either
 * from an executed reader's columns or from a separate aggregates endpoint when
 * GetAggregateFunction comes first. The connection must have been opened, because Host,
 * AccessToken and DataSourceId are only set by its Open.
 */
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    public sealed class SemanticDataCommand : DbCommand, IAggregateDataProvider
    {
        private SemanticDataConnection _connection;
        private string _commandText;
        /// <summary>
        /// 1 while a reader from this command is open, 0 otherwise; writes go through
        /// Interlocked.Exchange, reads are plain.
        /// </summary>
        private int _inUse = 0;
        /// <summary>
        /// The reader handed out last, which Cancel closes; its OnClosed handler sets this back to
        /// null.
        /// </summary>
        private SemanticDataRowStreamReader _currentReader = null;
        private StreamDataParameterCollection _parameterCollection = new StreamDataParameterCollection();
        /// <summary>
        /// Keyed by CommandText, then by field name. Once an entry exists for a query text it is
        /// reused, even when parameter values differ; changes are made under _aggregateInfoLock.
        /// </summary>
        private Dictionary<string, Dictionary<string, AggregateFunction>> _aggregateInfo = new Dictionary<string, Dictionary<string, AggregateFunction>>();
        private object _aggregateInfoLock = new object();
        private CommandType _commandType = CommandType.Text;
        /// <summary>
        /// Seconds; 0 means the one-hour default applied in CreateWebRequest.
        /// </summary>
        private int _commandTimeOut = 0;

        #region Constructors

        public SemanticDataCommand() { }

        public SemanticDataCommand(SemanticDataConnection connection)
        {
            _connection = connection;
        }

        #endregion        

        public override string CommandText
        {
            get
            {
                return _commandText;
            }
            set
            {
                // Taking the cache lock keeps the text from changing while a locked block is using
                // CommandText as its cache key.
                lock (_aggregateInfoLock)
                {
                    _commandText = value;
                }
            }
        }      

        protected override DbConnection DbConnection
        {
            get
            {
                return _connection;
            }
            set
            {
                // Anything other than a SemanticDataConnection, null included, is rejected.
                if (!(value is SemanticDataConnection dbConnection))
                {
                    throw new InvalidOperationException($"A connection instance of type 'SemanticStreamDataConnection' is required.");
                }
                _connection = dbConnection;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                return _parameterCollection;
            }
        }

        #region Unsupportted or NotImplemented

        public override CommandType CommandType
        {
            get
            {
                return _commandType;
            }
            set
            {
                _commandType = value;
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
                throw new NotSupportedException($"'DesignTimeVisible' property is not supported.");
            }
        }

        public override int CommandTimeout
        {
            get { return _commandTimeOut; }
            set
            {
                // Seconds; zero is allowed and selects the one-hour default when the request is
                // built.
                if (value < 0)
                {
                    throw new InvalidOperationException("Timeout value must be larger than or equal to zero.");
                }
                _commandTimeOut = value;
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
                throw new NotSupportedException();
            }
        }

        protected override DbTransaction DbTransaction
        {
            get
            {
                throw new NotSupportedException("Transaction is not supported.");
            }
            set
            {
                throw new NotSupportedException("Transaction is not supported.");
            }
        }

        /// <summary>
        /// Runs the query and disposes the reader at once; affected rows are not counted, so the
        /// result is always 0.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            using (ExecuteDbDataReader(CommandBehavior.Default))
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns the first column of the first row; an empty result throws instead of returning
        /// null.
        /// </summary>
        public override object ExecuteScalar()
        {
            using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                if (!reader.Read())
                {
                    throw new InvalidOperationException("No valid datarows returned.");
                }

                return reader.GetValue(0);
            }
        }

        #endregion  
      
        /// <summary>
        /// Closes the open reader, if any, and frees the command for another execution; the failure
        /// paths below also call it to reset _inUse before rethrowing.
        /// </summary>
        public override void Cancel()
        {
            if (_inUse == 1)
            {
                _currentReader?.Close();
                Interlocked.Exchange(ref _inUse, 0);
            }
        }

        /// <summary>
        /// Only checks the connection state; nothing is sent to the server.
        /// </summary>
        public override void Prepare()
        {
            if (_connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection is closed.");
            }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new StreamDataParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // One open reader per command: a second execution while one is open throws.
            if (_inUse == 1)
            {
                throw new InvalidOperationException($"There is an open reader already.");
            }

            Interlocked.Exchange(ref _inUse, 1);

            SemanticDataRowStreamReader currentReader;
            try
            {
                byte[] postBytes = GetPostModelBytes();
                string uri = GetDataEndpointUri();
                var request = CreateWebRequest(postBytes, uri);
                var response = GetWebResponse(request);

                // Non-OK statuses land here, including protocol-error responses that
                // GetWebResponse returns. Their body is read as UTF-8 text and thrown as
                // StreamDataClientRemoteException, and the catch below then resets _inUse through
                // Cancel.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    using (var exceptionStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(exceptionStream, Encoding.UTF8))
                        {
                            throw new StreamDataClientRemoteException(reader.ReadToEnd());
                        }
                    }
                }

                // The reader takes ownership of the response stream and reads rows from it as
                // UTF-8.
                currentReader = new SemanticDataRowStreamReader(response.GetResponseStream(), Encoding.UTF8, true);
            }
            catch
            {
                // Resets _inUse so a failed request does not block the next execution.
                Cancel();
                throw;
            }

            //get aggregate function info
            if (!_aggregateInfo.ContainsKey(CommandText))
            {
                // Double-checked: the unlocked test skips the lock once this text is cached. The
                // reader's field names are recorded with the aggregate function it reports for
                // each, so GetAggregateFunction needs no extra request afterwards.
                lock (_aggregateInfoLock)
                {
                    if (!_aggregateInfo.ContainsKey(CommandText))
                    {
                        _aggregateInfo[CommandText] = new Dictionary<string, AggregateFunction>();
                    }

                    for (int fieldPos = 0; fieldPos < currentReader.FieldCount; fieldPos++)
                    {
                        var fieldName = currentReader.GetName(fieldPos);
                        var func = currentReader.GetAggregateFunction(fieldName);
                        _aggregateInfo[CommandText].Add(fieldName, func);
                    }
                }
            }

            // Stored only after the request succeeded; closing the reader then clears it and
            // resets _inUse so the command can run again.
            _currentReader = currentReader;

            currentReader.OnClosed += () =>
            {
                _currentReader = null;
                Interlocked.Exchange(ref _inUse, 0);
            };

            return currentReader;
        }

        /// <summary>
        /// Protocol errors return their response so the caller can read the body. Other failures
        /// abort the request and reset the command. If the inner exception is a task cancellation
        /// or timeout, it surfaces as TimeoutException.
        /// </summary>
        private HttpWebResponse GetWebResponse(HttpWebRequest request)
        {
            HttpWebResponse response;
            try
            {
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (AggregateException e)
            {
                request.Abort();
                Cancel();
                if (e.InnerException is TaskCanceledException || e.InnerException is TimeoutException)
                {
                    throw new TimeoutException($"Operation time out.");
                }
                throw e.InnerException;
            }
            catch (WebException e)
            {
                // An error status is handed back so the caller can read its body.
                if (e.Status == WebExceptionStatus.ProtocolError && e.Response is HttpWebResponse errorResponse)
                {
                    return errorResponse;
                }
                request.Abort();
                Cancel();
                if (e.InnerException is TaskCanceledException || e.InnerException is TimeoutException)
                {
                    throw new TimeoutException($"Operation time out.");
                }
                throw e;
            }
            return response;
        }

        private HttpWebRequest CreateWebRequest(byte[] postBytes, string uri)
        {
            var request = WebRequest.Create(uri) as HttpWebRequest;
            // Adds the scheme only when absent, e.g. "abc" becomes "Bearer abc", while "Bearer
            // abc" is kept as is.
            var token = _connection.AccessToken.StartsWith("Bearer ") ? _connection.AccessToken : "Bearer " + _connection.AccessToken;
            request.Headers.Add(HttpRequestHeader.Authorization, token);

            request.Method = "POST";
            request.ContentType = "application/json";
            request.ContentLength = postBytes.Length;

            // Getting the request stream and writing the body happens here, before the timeout
            // below is assigned.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(postBytes, 0, postBytes.Length);
            }

            if (_commandTimeOut != 0)
            {
                // Seconds to milliseconds in long arithmetic, capped at int.MaxValue: 30 gives
                // 30000, while 3000000 would give 3000000000 and is capped to 2147483647.
                request.Timeout = (int)Math.Min((long)_commandTimeOut * 1000, int.MaxValue);
            }
            else
            {
                // A zero timeout becomes one hour, 3600000 ms.
                request.Timeout = (int)TimeSpan.FromHours(1).TotalMilliseconds;
            }

            return request;
        }

        private string GetDataEndpointUri()
        {
            // Trailing slashes are trimmed so exactly one slash separates the host from the path.
            return (_connection.Host).TrimEnd('/') + "/api/semantic/data";
        }

        private string GetAggregateInfoEndpointUri()
        {
            return (_connection.Host).TrimEnd('/') + "/api/semantic/aggregates";
        }

        /// <summary>
        /// Both endpoints receive this same body, built from the connection's data source and
        /// revision, the current CommandText and every parameter in the collection.
        /// </summary>
        private byte[] GetPostModelBytes()
        {
            var model = new Semantic
            {
                DatasourceId = _connection.DataSourceId,
                Revision = _connection.Revision,
                SemanticQuery = CommandText,
                Parameters = new List<Semantic.Parameter>()
            };

            foreach (DbParameter parameter in Parameters)
            {
                model.Parameters.Add(new Semantic.Parameter
                {
                    Name = parameter.ParameterName.TrimStart('@'),
                    Value = JsonConvert.SerializeObject(parameter.Value)
                });
            }

            var postBody = JsonConvert.SerializeObject(model);
            return Encoding.UTF8.GetBytes(postBody);
        }

        /// <summary>
        /// Cache misses for the current CommandText go to the aggregates endpoint with the same
        /// body as a data request. The reply fills the cache for every field at once, and the field
        /// is then looked up in that cache.
        /// </summary>
        public AggregateFunction GetAggregateFunction(string fieldName)
        {
            if (CommandText == null)
            {
                // The cache is keyed by CommandText, so a null key cannot be looked up.
                throw new InvalidOperationException("Can not get aggregate function name before CommandText is set.");
            }
            if (!_aggregateInfo.ContainsKey(CommandText))
            {
                lock (_aggregateInfoLock)
                {
                    if (!_aggregateInfo.ContainsKey(CommandText))
                    {
                        var postBytes = GetPostModelBytes();
                        string uri = GetAggregateInfoEndpointUri();
                        var request = CreateWebRequest(postBytes, uri);
                        var response = GetWebResponse(request);

                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            using (var stream = response.GetResponseStream())
                            {
                                using (var reader = new StreamReader(stream, Encoding.UTF8))
                                {
                                    throw new StreamDataClientRemoteException(reader.ReadToEnd());
                                }
                            }
                        }

                        using (var responseStream = response.GetResponseStream())
                        {
                            using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                            {
                                // The reply is a JSON array of Key/Value pair objects mapping
                                // field names to aggregate functions.
                                var functions = JsonConvert.DeserializeObject<List<KeyValuePair<string, AggregateFunction>>>(reader.ReadToEnd());
                                _aggregateInfo[CommandText] = new Dictionary<string, AggregateFunction>();
                                functions.ForEach(p => _aggregateInfo[CommandText].Add(p.Key, p.Value));
                            }
                        }
                    }
                }
            }

            // Looked up outside the lock; a field missing from the cached entry throws rather than
            // returning a default.
            if (_aggregateInfo.TryGetValue(CommandText, out var dic) && dic.TryGetValue(fieldName, out var func))
            {
                return func;
            }
            else
            {
                throw new InvalidOperationException($"Can not get aggregate function name of specified field.");
            }
        }       
    }
}
