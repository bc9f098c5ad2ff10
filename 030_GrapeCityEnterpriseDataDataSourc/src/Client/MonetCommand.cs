using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>
    /// A command suitable for queries and updates implementing the DbCommand interface.
    ///
    /// In MonetDB both update and query statements go through the
    /// exact same code path. Therefore this object supports executing both
    /// queries and updates.
    /// </summary>
    public sealed class MonetCommand : DbCommand
    {

        private ResponseList _lastResponseList;
        /** The current Response (either a ResultSetResponse or from RawUpdateResponse) */
        private IResponse _header;
        /** Warning vector of this statement */
        private List<(string reason, string sqlstate)> _warnings = new List<(string reason, string sqlstate)>();

        /** Flag denoting whether this statement is closed */
        private bool _closed;
        /** Flag denoting whether this statement is poolable or not */
        private bool _poolable;
        /** Flag denoting whether this statement should close after all dependent result sets are closed. */
        private bool _closeOnCompletion;
        private int _queryTimeout;
        private int _fetchSize;
        private int _maxRows;
        /// <summary>
        /// These defaults follow the JDBC constants: 1003 forward-only, 1000 fetch forward, 1007
        /// read-only concurrency.
        /// </summary>
        private int _resultSetType = 1003;
        private int _fetchDirection = 1000;
        private int _resultSetConcurrency = 1007;
        private int _resultSetHoldability;
        private CommandType _commandType = CommandType.Text;
        private DbParameterCollection _dbParameterCollection = new GrapeCity.Enterprise.Data.DataSource.Common.Parameter.GCDbParameterCollection();

        internal MonetConnection _parentConnection;

        private string _commandText;

        public MonetCommand()
        {

        }
        /// <summary>
        /// succesor of a non exported monet connection constructor, added ResultSet restrictions
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="resultSetType"></param>
        /// <param name="resultSetConcurrency"></param>
        /// <param name="resultSetHoldability"></param>
        public MonetCommand(MonetConnection connection, int resultSetType, int resultSetConcurrency, int resultSetHoldability)
        {
            _parentConnection = connection;
            // Starts from the connection's last applied timeout so InternalExecute sends a
            // settimeout call only when this command's value differs.
            _queryTimeout = connection._lastSetQueryTimeout;
            this._resultSetType = resultSetType;
            this._resultSetConcurrency = resultSetConcurrency;
            // Unsupported options are downgraded with a warning instead of failing: concurrency is
            // forced to read-only (1007), and a sensitive scroll type (1005) becomes insensitive
            // (1004).
            if (_resultSetConcurrency != 1007)
            {
                AddWarning("No concurrency mode other then read only is supported, continuing with concurrency level READ_ONLY", "01M13");
                _resultSetConcurrency = 1007;
            }

            if (_resultSetType == 1005)
            {
                AddWarning("Change sensitive scrolling ResultSet objects are not supported, continuing with a change non-sensitive scrollable cursor.", "01M14");
                _resultSetType = 1004;
            }


            // Only the warning is recorded; holdability is not stored, since cursors are always
            // held open over commit.
            if (resultSetHoldability != 1)
            {
                AddWarning("Close cursors at commit not supported, continuing with holdability to hold cursors open over commit.", "01M15");
            }
        }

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

        public override int CommandTimeout { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int CommandReadTimeout
        {
            get
            {
                // Read and write timeouts live on the connection's shared MAPI socket, so setting
                // them on one command affects every command on that connection.
                return _parentConnection._mapi.ReadTimeout;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "command read timeout can't be negative");
                }
                _parentConnection._mapi.ReadTimeout = value;
            }
        }

        public int CommandWriteTimeout
        {
            get
            {
                return _parentConnection._mapi.WriteTimeout;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "command write timeout can't be negative");
                }
                _parentConnection._mapi.WriteTimeout = value;
            }
        }
        public override CommandType CommandType { get
            {

                return _commandType;
            }
            set
            {
                _commandType = value;
            }

        }
        public override bool DesignTimeVisible { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override UpdateRowSource UpdatedRowSource { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        protected override DbConnection DbConnection
        {
            get
            {
                return _parentConnection;
            }

            set
            {
                _parentConnection = (MonetConnection)value;
            }
        }
        protected override DbParameterCollection DbParameterCollection { get { return _dbParameterCollection; }  }
        protected override DbTransaction DbTransaction { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void Cancel()
        {
            throw new NotSupportedException();
        }

        public override void Prepare()
        {
            throw new NotSupportedException();
        }

        protected override DbParameter CreateDbParameter()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The ExecuteUpdate methods are for statements that do not return results.
        /// 
        /// std java does
        ///              if (execute(sql) == true)
        ///                  throw new SQLException("Query produced a result set", "M1M17");
        ///              return getUpdateCount();
        /// </summary>
        /// <returns></returns>
        /// <exception cref="SQLException"></exception>
        public override int ExecuteNonQuery()
        {
            // Mirrors JDBC executeUpdate: a statement that yields rows is rejected rather than
            // returning a count.
            if (Execute(_commandText)) { throw new SQLException("Query produced a result set", "M1M17"); }
            return GetUpdateCount();
        }
        /// <summary>
        /// Clamps the server's 64-bit count to int. Example: 5,000,000,000 rows reports
        /// int.MaxValue.
        /// </summary>
        private int GetUpdateCount()
        {
            /* Max value == Integer.MAX_VALUE; MonetDB can return a long, but
             * jdbc demands an int. */
            long result = this.GetLargeUpdateCount();
            if (result >= int.MaxValue)
            {
                return int.MaxValue;
            }
            return (int)result;
        }
        private long GetLargeUpdateCount()
        {
            // -1 means no count is available, as when there is no response at all or it is a
            // result set.
            long result = -1;
            if (_header != null)
            {

                if (_header is UpdateResponse) { result = ((UpdateResponse)_header).count; }
                else if (_header is SchemaResponse) { result = ((SchemaResponse)_header).state; }
            }

            return result;
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                // Returns the first column of the first row, or null when there are no rows; the
                // reader is disposed either way.
                return reader.Read() ? reader[0] : null;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // CommandBehavior is ignored; every reader comes from the same query path.
            return ExecuteQuery(_commandText);
        }

        /// <summary>
        /// Adds a warning to the pile of warnings this Statement has.
        ///
        /// If there were no warnings (or clearWarnings was called) this
        /// warning will be the first, otherwise this warning will get appended
        /// to the current warning.
        /// </summary>
        /// <param name="reason">is a description of the warning</param>
        /// <param name="sqlstate">is a 5 character XOPEN SQLState</param>
        private void AddWarning(string reason, string sqlstate)
        {
            _warnings.Add((reason, sqlstate)); 
        }
        /// <summary>
        /// After this call, no warnings are held until a new warning is
        /// reported for this Statement.
        /// </summary>
        public void ClearWarnings()
        {
            _warnings.Clear();
        }

        /// <summary>
        /// A method that should be implemented by classes that are dependent
        /// on this class. It facilitates instant cleanup and release of resources
        /// This method is not part of the JDBC API.
        /// </summary>
        internal void Close()
        {
            if (_lastResponseList != null)
            {
                _lastResponseList.Close();
                _lastResponseList = null;
            }
            _closed = true;
        }

        /// <summary>
        /// Executes the query and raises an SQLException when the query did not produce a result set.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        /// <exception cref="SQLException"></exception>
        private MonetResultSet ExecuteQuery(string sql)
        {
            // A statement that does not return rows throws here, so ExecuteReader cannot be used
            // for updates.
            if (!Execute(sql)) { throw new SQLException("Query did not produce a result set", "M1M19"); }
            return GetResultSet();
        }

        private MonetResultSet GetResultSet()
        {
            return (_header != null && _header is ResultSetResponse) ? new MonetResultSet(this, (ResultSetResponse)_header) : null;

        }

        /// <summary>
        /// This method should be used when it is not known which of the execute
        /// methods should be used.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        internal bool Execute(string sql)
        {
            string commandText = ApplyParameter(sql);
            return InternalExecute(commandText);
        }
        /// <summary>
        /// This method executes a query with the auto generated keys setting. 
        /// at this moment the autoGeneratedKeys parameter is not used, it is there for the jdbc compatibility
        /// 
        /// The given SQL statement may be anything allowed by the execute method.
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="autoGeneratedKeys">a flag indicating whether jdbc could retrieve auto-generated keys</param>
        /// <returns></returns>
        /// <exception cref="SQLException"></exception>
        internal bool Execute(string sql, int autoGeneratedKeys)
        {
            if (autoGeneratedKeys != 1 && autoGeneratedKeys != 2)
            {
                throw new SQLException("Invalid argument, expected RETURN_GENERATED_KEYS or NO_GENERATED_KEYS", "M1M05");
            }
            // The key flag (1 or 2) is only validated; it does not change how the statement runs.
            return InternalExecute(ApplyParameter(sql));
        }

        private bool InternalExecute(string sql)
        {
            // Holds the shared maintenance lock in read mode for the whole round trip, so many
            // commands can run at once while a writer holding the lock excludes them all.
            MonetConnection.MaintenanceLock.EnterReadLock();
            try
            {
                // Any previous results are closed first; a command keeps only one response list.
                if (_lastResponseList != null)
                {
                    _lastResponseList.Close();
                    _lastResponseList = null;
                }

                /* only update MonetDB's query timeout if it changed from previous value */
                if (_queryTimeout != _parentConnection._lastSetQueryTimeout)
                {
                    // The timeout is sent through a separate statement on the same connection,
                    // which runs InternalExecute again. That nested call sees the connection's
                    // timeout still unchanged and has its own field, so it does not recurse
                    // further. The last-set value is recorded only after the call succeeds.
                    MonetCommand tstmt = null;
                    try
                    {
                        tstmt = _parentConnection.CreateStatement();
                        string cmd = "CALL \"sys\".\"settimeout\"(" + _queryTimeout + ")";
                        tstmt.Execute(cmd);

                        _parentConnection._lastSetQueryTimeout = _queryTimeout;
                    }
                    finally
                    {
                        if (tstmt != null)
                        {
                            try
                            {
                                // Close itself throws nothing shown here; the catch keeps a
                                // cleanup failure from hiding an error from the settimeout call.
                                tstmt.Close();
                            }
                            catch (SQLException) { }
                        }
                    }
                }

                /* now send the query for real */
                _lastResponseList = new ResponseList(_parentConnection, _fetchSize,
                    _maxRows, _resultSetType, _resultSetConcurrency);

                _lastResponseList.ProcessQuery(sql);

                return GetMoreResults();
            }
            finally
            {
                MonetConnection.MaintenanceLock.ExitReadLock();
            }

        }
        private bool GetMoreResults()
        {
            /* close all open results */ 
            return GetMoreResults(3);
        }
        /// <summary>
        /// The mode follows the JDBC constants: 1 closes only the current response, 3 closes the
        /// current and all older ones; other values close nothing. The method returns true only
        /// when the next response is a result set.
        /// </summary>
        private bool GetMoreResults(int current)
        {
            if (_lastResponseList == null)
            {
                _header = null;
                return false;
            }
            /* CLOSE_CURRENT_RESULT closes the current ResultSet object. */
            if (current == 1)
            {
                _lastResponseList.CloseCurrentResponse();
            }
            /* CLOSE_ALL_RESULTS closes all open ResultSet objects.*/ 
            else if (current == 3)
            {
                _lastResponseList.CloseCurOldResponses();
            }
            _header = _lastResponseList.GetNextResponse();
            return (_header != null && _header is ResultSetResponse);
        }

        /// <summary>
        /// Used by ResultSet to close the current statement if needed
        /// </summary>
        internal void CloseIfCompletion()
        {
            // Closes only when close-on-completion is set and every response from the last
            // execution is closed; that flag is never set in this class.
            if (_closeOnCompletion)
            {
                if (_lastResponseList != null)
                {
                    /* only close when no responses are left open */
                    if (!_lastResponseList.HasUnclosedResponses())
                    {
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the @ parameters in the statement with the values of the matching
        /// parameters, skipping string literals and quoted identifiers.
        /// </summary>
        private String ApplyParameter(String query)
        {
            // With no parameters the text is sent unchanged, so a literal @ is left alone.
            if (DbParameterCollection.Count == 0)
            {
                return query;
            }
            StringBuilder queryChars = new StringBuilder(query);
            // A small scanner: it tracks whether it is inside a single-quoted literal or a
            // double-quoted identifier, so @ signs inside them are not treated as parameters.
            bool stringsliteral = false, doubledquotestringliteral = false, isParameter=false;
            int j = 0;
            StringBuilder Parameter = new StringBuilder();
            while (j < queryChars.Length)
            {
                if (doubledquotestringliteral)
                {

                    // A doubled quote inside a quoted identifier is an escaped quote and does not
                    // close it. A quote as the very last character only advances.
                    if (queryChars[j] == '"' && (j + 1) < queryChars.Length)
                    {
                        if (queryChars[j + 1] == '"')
                        {
                            j += 2;
                        }
                        else
                        {
                            j++;
                            doubledquotestringliteral = false;
                        }
                    }
                    else
                    {
                        j++;
                    }
                }
                else if (stringsliteral)
                {
                    // Inside string literals, backslash escapes and doubled single quotes are both
                    // skipped, matching the escaping used when values are injected.
                    if ((queryChars[j] == '\'' || queryChars[j] == '\\') && (j + 1) < queryChars.Length)
                    {
                        if (queryChars[j] == '\\')
                        {
                            if (queryChars[j + 1] == '\'' || queryChars[j + 1] == '\\')
                            {
                                j += 2;
                            }
                            else
                            {
                                j++;
                            }
                        }
                        else if (queryChars[j + 1] == '\'')
                        {
                            j += 2;
                        }
                        else
                        {
                            j++;
                            stringsliteral = false;
                        }
                    }
                    else
                    {
                        j++;
                    }
                }
                else
                {
                    switch (queryChars[j])
                    {
                        case '\'':
                            /* we're entering a string literal */
                            stringsliteral = true;
                            j++;
                            break;
                        case '"':
                            /* we're entering a double quoted string literal */
                            doubledquotestringliteral = true;
                            j++;
                            break;
                        case '@':
                            j++;
                            isParameter = true;
                            Parameter.Append("@");
                            break;
                        default:
                            // A parameter name ends at the first character outside A-z, digits and
                            // underscore, or at the end of the text. The A-z range also takes in [
                            // \ ] ^ and the backquote.
                            if (isParameter && (j == (queryChars.Length - 1) ||
                                        !((('A' <= queryChars[j] && queryChars[j] <= 'z') || queryChars[j] == '_' || ('0' <= queryChars[j] && queryChars[j] <= '9')))
                                        ))
                            {
                                /* inject the next parameter here */
                                if (j == (queryChars.Length - 1) && (('A' <= queryChars[j] && queryChars[j] <= 'z') || queryChars[j] == '_' || ('0' <= queryChars[j] && queryChars[j] <= '9')))
                                {
                                    Parameter.Append(queryChars[j]);
                                    j++;
                                }
                                // Lookup uses the full name including the @. An unknown name is
                                // left in the text as it is.
                                int paramIndex = DbParameterCollection.IndexOf(Parameter.ToString()); 
                                if (paramIndex != -1)
                                {
                                    var objParameter = DbParameterCollection[paramIndex].Value;
                                    var paramDbType = DbParameterCollection[paramIndex].DbType;
                                    if (objParameter == null || objParameter is DBNull)
                                    {
                                        objParameter = "NULL";
                                    }
                                    else if (paramDbType == DbType.String || paramDbType == DbType.AnsiString ||
                                        paramDbType == DbType.StringFixedLength || paramDbType == DbType.AnsiStringFixedLength)
                                    {
                                        // Only text types and DateTime get literal formatting; a
                                        // null becomes NULL, and any other DbType is inserted
                                        // through its ToString(), numbers in invariant format. The
                                        // DateTime path casts the Value directly and keeps whole
                                        // seconds only.
                                        objParameter = "'" + ReplaceEscapeCharacters(objParameter.ToString()) + "'";
                                    }
                                    else if (paramDbType == DbType.DateTime)
                                    {
                                        objParameter = "timestamp '" + ((DateTime)objParameter).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                                    }
                                    else if (objParameter is decimal || objParameter is double || objParameter is float)
                                    {
                                        objParameter = Convert.ToString(objParameter, CultureInfo.InvariantCulture);
                                    }
                                    int length = Parameter.ToString().Length;
                                    // The name, whose length includes the @, is cut out of the
                                    // text and the value inserted in its place; j then moves past
                                    // the value so its contents are never scanned again.
                                    queryChars.Remove(j - length, length);
                                    j -= length;
                                    queryChars.Insert(j, objParameter);
                                    j += objParameter.ToString().Length;
                                }
                                else
                                {
                                    j++;
                                }
                                isParameter = false;
                                Parameter.Clear();
                            } else
                            if (isParameter)
                            {
                                Parameter.Append(queryChars[j]);
                                j++;
                            }
                            else
                            {
                                j++;
                            }
                            break;
                    }
                }

            }
            return queryChars.ToString();
        }

        private string ReplaceEscapeCharacters(string value)
        {
            for(int i = 0;i < EscapeCharaters.Count;i++)
            {
                var ecs = EscapeCharaters[i];
                value = value.Replace(ecs.Item1, ecs.Item2);
            }

            return value;
        }

        /// <summary>
        /// The backslash is doubled before quotes are doubled, the same order as EscapeLiteral.
        /// </summary>
        static readonly List<(string, string)> EscapeCharaters = new List<(string, string)> {
            ("\\","\\\\"),
            ("'","''")
        };
    }
}
