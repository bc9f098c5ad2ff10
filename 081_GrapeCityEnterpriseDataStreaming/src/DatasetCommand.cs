using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Data.Streaming.Client;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// Dataset command
    /// </summary>
    public sealed class DatasetCommand : DbCommand
    {
        private DatasetConnection _connection;
        private string _datasetId;
        /// <summary>
        /// Stays null unless the command text supplies PreviewRows. A null value is serialized as
        /// JSON null in the request.
        /// </summary>
        private int? _previewRows = null;
        private string _commandText;
        /// <summary>
        /// Set to 1 while a reader from this command is open and 0 otherwise. It is cleared by the
        /// reader's OnClosed handler, by Cancel, and by request failure.
        /// </summary>
        private int _inUse = 0;
        /// <summary>
        /// Stays null unless the command text supplies Revision.
        /// </summary>
        private int? _revision = null;
        private DataRowStreamReader _currentReader = null;
        private StreamDataParameterCollection _parameterCollection = new StreamDataParameterCollection();

        /// <summary>
        /// Initializes a new instance of <see cref="DatasetCommand"/>
        /// </summary>
        public DatasetCommand()
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="DatasetCommand"/>
        /// </summary>
        /// <param name="connection">Connection</param>
        public DatasetCommand(DatasetConnection connection) => _connection = connection;

        #region Properties

        /// <summary>
        /// Gets or sets the text command to run against the data source.
        /// </summary>
        /// <returns>
        /// The text command to execute. The default value is an empty string ("").
        /// </returns>
        public override string CommandText
        {
            get => _commandText;
            set
            {
                // CommandText is not SQL. It is parsed as a key=value string, for example
                // "DatasetId=abc;PreviewRows=100;Revision=2".
                var connectionStringBuilder = new DbConnectionStringBuilder();
                connectionStringBuilder.ConnectionString = value;

                // DatasetId is required and must be a non-empty string. Otherwise the setter
                // throws and _commandText stays unchanged.
                if (!connectionStringBuilder.TryGetValue("DatasetId", out object datasetId) || datasetId == null || string.IsNullOrEmpty(datasetId as string))
                {
                    throw new InvalidOperationException("DatasetId is a must-have non-empty section in command text.");
                }

                _datasetId = datasetId as string;
                _previewRows = null;
                _revision = null;

                // Optional, and an empty value counts as absent. When present it must parse as an
                // int of at least 0, so "0" is accepted and "-1" or "abc" throws.
                if (connectionStringBuilder.TryGetValue("PreviewRows", out object previewRows) && !string.IsNullOrEmpty(previewRows as string))
                {
                    if (int.TryParse(previewRows as string, out int rows) && rows >= 0)
                    {
                        _previewRows = rows;
                    }
                    else
                    {
                        throw new InvalidOperationException("PreviewRows is an optional non-negative integer in command text.");
                    }
                }

                // Same rule as PreviewRows: optional, non-negative integer, and empty means
                // absent.
                if (connectionStringBuilder.TryGetValue("Revision", out object revisionObj) && !string.IsNullOrEmpty(revisionObj as string))
                {
                    if (int.TryParse(revisionObj as string, out int revision) && revision >= 0)
                    {
                        _revision = revision;
                    }
                    else
                    {
                        throw new InvalidOperationException("Revision is an optional non-negative integer in command text.");
                    }
                }

                // Stored only after every key above has passed validation.
                _commandText = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DbConnection"/> used by this instance of the <see cref="DbCommand"/>.
        /// </summary>
        /// <returns>
        /// The connection to the data source.
        /// </returns>
        protected override DbConnection DbConnection
        {
            get => _connection;
            // Only a DatasetConnection is accepted. Null also throws, because the cast yields
            // null.
            set => _connection = value as DatasetConnection ?? throw new InvalidOperationException("A connection instance of type 'StreamDataConnection' is required.");
        }

        /// <summary>
        /// Gets the collection of <see cref="DbParameter"/> objects.
        /// </summary>
        /// <returns>
        /// The parameters of the SQL statement or stored procedure.
        /// </returns>
        protected override DbParameterCollection DbParameterCollection => _parameterCollection;

        private CommandType _commandType = CommandType.Text;

        /// <summary>
        /// Gets or sets a value indicating how the <see cref="P:System.Data.Common.DbCommand.CommandText"/> property is
        /// to be interpreted.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:System.Data.CommandType"/> values. The default is Text. This property has no
        /// default value for classes that implement IDbCommand.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">This property is not set to one of the <see
        /// cref="T:System.Data.CommandType"/> values. </exception>
        public override CommandType CommandType
        {
            get => _commandType;
            set => _commandType = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the command object should be visible in a Windows Form Designer
        /// control.
        /// </summary>
        /// <returns>
        /// Always false.
        /// </returns>
        /// <exception cref="System.NotSupportedException">
        /// This property can not be set to true because .NetCore does not support Windows designer
        /// controls.
        /// </exception>
        public override bool DesignTimeVisible {
            get => false;
            set => throw new NotSupportedException("'DesignTimeVisible' property is not supported.");
        }

        /// <summary>
        /// Zero does not mean "no limit". CreateWebRequest turns it into one hour.
        /// </summary>
        private int _commandTimeOut = 0;

        /// <summary>
        /// Gets or sets the time to wait while executing the command before terminating the attempt and generating an
        /// error.
        /// </summary>
        /// <returns>
        /// The time in seconds to wait for the command to execute. The default is 0, which waits up to one hour.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">The property value assigned is less than 0. </exception>
        public override int CommandTimeout
        {
            get => _commandTimeOut;
            set
            {
                if (value < 0)
                    throw new InvalidOperationException("Timeout value must be larger than or equal to  zero.");
                _commandTimeOut = value;
            }
        }

        /// <summary>
        /// Gets or sets how command results are applied to the <see cref="T:System.Data.DataRow"/> when used by
        /// the Update method of a <see cref="T:System.Data.Common.DbDataAdapter"/>.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:System.Data.UpdateRowSource"/> values.
        /// </returns>
        public override UpdateRowSource UpdatedRowSource
        {
            get => UpdateRowSource.None;
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets the transaction in which the <see cref="T:System.Data.Common.DbCommand"/> executes.
        /// </summary>
        /// <returns>
        /// The transaction in which the <see cref="T:System.Data.Common.DbCommand"/> executes.
        /// </returns>
        /// <exception cref="System.NotSupportedException">
        /// Not support transactions in dataset client.
        /// </exception>
        protected override DbTransaction DbTransaction
        {
            get => throw new NotSupportedException("Transaction is not supported.");
            set => throw new NotSupportedException("Transaction is not supported.");
        }

        #endregion

        #region Execute

        /// <summary>
        /// Executes a SQL statement against the Connection object of a .NET Framework data provider, and returns the
        /// number of rows affected.
        /// </summary>
        /// <returns>
        /// Always 0.
        /// </returns>
        public override int ExecuteNonQuery()
        {
            // The server returns rows, not counts, so this always reports 0 rows affected.
            ExecuteDbDataReader(CommandBehavior.Default).Close();
            return 0;
        }

        /// <summary>
        /// Executes the query, and returns the first column of the first row in the result set returned by the query.
        /// Additional columns or rows are ignored.
        /// </summary>
        /// <returns>
        /// The first column of the first row in the result set.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">The result set is empty.</exception>
        public override object ExecuteScalar()
        {
            // Only the first column of the first row is read, and the using block disposes the
            // reader before returning.
            using (var data = ExecuteDbDataReader(CommandBehavior.Default))
            {
                // An empty result throws rather than returning null.
                if (!data.Read())
                {
                    throw new InvalidOperationException("No valid datarows returned.");
                }

                return data.GetValue(0);
            }
        }

        #endregion

        /// <summary>
        /// Attempts to cancel the execution of a <see cref="T:System.Data.IDbCommand"/>.
        /// </summary>
        public override void Cancel()
        {
            // Does nothing unless a reader is open. Closing the reader ends the response stream.
            if (_inUse == 1)
            {
                _currentReader?.Close();
                Interlocked.Exchange(ref _inUse, 0);
            }
        }

        /// <summary>
        /// Creates a prepared version of the command on an instance of the data source.
        /// </summary>
        public override void Prepare()
        {
            // Only checks connection state. Nothing is sent to the server.
            if (_connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection is closed.");
            }
        }

        /// <summary>
        /// Creates a new instance of a <see cref="StreamDataParameter"/> object.
        /// </summary>
        /// <returns>
        /// A <see cref="StreamDataParameter"/> object.
        /// </returns>
        protected override DbParameter CreateDbParameter() => new StreamDataParameter();

        /// <summary>
        /// Sends the <see cref="P:System.Data.IDbCommand.CommandText"/> to the <see
        /// cref="P:System.Data.IDbCommand.Connection"/> and builds a <see cref="T:System.Data.Common.DbDataReader"/>.
        /// </summary>
        /// <param name="behavior">One of the <see cref="T:System.Data.CommandBehavior"/> values.</param>
        /// <returns>
        /// A <see cref="T:System.Data.Common.DbDataReader"/> object.
        /// </returns>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // One open reader per command. Close the previous reader before executing again.
            if (_inUse == 1)
            {
                throw new InvalidOperationException("There is an open reader already.");
            }

            Interlocked.Exchange(ref _inUse, 1);

            // Parameters are serialized at this point, so changes made after execution starts do
            // not affect this request.
            HttpWebRequest request;
            try
            {
                var content = GetPostModelBytes();

                var url = GetEndpointUri();
                request = CreateWebRequest(content, url);
            }
            catch
            {
                Interlocked.Exchange(ref _inUse, 0);
                throw;
            }

            var response = GetWebResponse(request);

            // Any status other than 200 is read as a UTF-8 JSON error body and raised as a typed
            // remote exception.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                using (var stream = response.GetResponseStream())
                using (var streamReader = new System.IO.StreamReader(stream, Encoding.UTF8))
                {
                    throw new StreamDataClientRemoteException(streamReader.ReadToEnd());
                }
            }

            // The reader takes the response stream, which stays open until the reader closes.
            var dataRowStreamReader = new DataRowStreamReader(response.GetResponseStream(), Encoding.UTF8, true);

            _currentReader = dataRowStreamReader;
            // Without this handler the command would stay marked in use after the reader closed,
            // and every later execution would throw.
            dataRowStreamReader.OnClosed += () =>
            {
                _currentReader = null;
                Interlocked.Exchange(ref _inUse, 0);
            };

            return dataRowStreamReader;
        }

        private HttpWebResponse GetWebResponse(HttpWebRequest request)
        {
            HttpWebResponse response = null;
            try
            {
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (AggregateException ex)
            {
                // Aborting and calling Cancel clear the in-use flag, so the command can run again
                // after a failed request.
                request.Abort();
                Cancel();

                // Cancellations and timeouts are both reported as a plain TimeoutException. The
                // inner exception is not attached.
                if (ex.InnerException is TaskCanceledException || ex.InnerException is TimeoutException)
                {
                    throw new TimeoutException("Operation time out.");
                }

                throw ex.InnerException;
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse errorResponse)
                {
                    Cancel();
                    return errorResponse;
                }

                request.Abort();
                Cancel();

                if (ex.InnerException is TaskCanceledException || ex.InnerException is TimeoutException)
                {
                    throw new TimeoutException("Operation time out.");
                }

                throw ex;
            }
            return response;
        }

        private HttpWebRequest CreateWebRequest(byte[] postBytes, string uri)
        {
            var request = WebRequest.Create(uri) as HttpWebRequest;
            // A token that already starts with "Bearer " is sent as is; otherwise the prefix is
            // added, so "abc" becomes "Bearer abc". The prefix check is case-sensitive.
            var accessToken = _connection.AccessToken.StartsWith("Bearer ") ? _connection.AccessToken : "Bearer " + _connection.AccessToken;
            request.Headers.Add(HttpRequestHeader.Authorization, accessToken);
            request.Method = "POST";
            request.ContentType = "application/json";
            // ContentLength must match the byte count written below.
            request.ContentLength = postBytes.Length;

            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(postBytes, 0, postBytes.Length);
            }

            if (_commandTimeOut != 0)
            {
                // Converts seconds to milliseconds in long arithmetic so large values cannot
                // overflow int; the result is capped at int.MaxValue. For example, 30 s gives
                // 30000 ms, and 3,000,000 s gives 3e9 ms, which is capped to 2,147,483,647.
                request.Timeout = (int)Math.Min(int.MaxValue, _commandTimeOut * 1000L);
            }
            else
            {
                // A timeout of 0 becomes one hour, which is 3,600,000 ms.
                request.Timeout = (int)TimeSpan.FromHours(1).TotalMilliseconds;
            }

            return request;
        }

        private string GetEndpointUri()
        {
            return _connection.Host.TrimEnd('/') + "/api/dataset/data";
        }

        private byte[] GetPostModelBytes()
        {
            var post = new DataSet
            {
                DatasetId = _datasetId,
                Revision = _revision,
                PreviewRows = _previewRows,
                Parameters = new List<DataSet.Parameter>()
            };

            foreach (StreamDataParameter parameter in Parameters)
            {
                // Each value is JSON-serialized on its own, so the string x is sent as "\"x\"" and
                // null as "null" inside a string field.
                post.Parameters.Add(new DataSet.Parameter
                {
                    Name = parameter.ParameterName.TrimStart('@'),
                    Value = JsonConvert.SerializeObject(parameter.Value)
                });
            }

            // The whole body is sent as UTF-8 JSON, which matches the ContentType set on the
            // request.
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(post));
        }
    }
}
