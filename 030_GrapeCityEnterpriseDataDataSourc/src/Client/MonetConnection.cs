using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.IO;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Net;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Parser;
using Serilog;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    public class MonetConnection : DbConnection
    {
        private static int _seqCounter;
        private string? _connectionString;
        internal ConnectionState _state;

        public static readonly ReaderWriterLockSlim MaintenanceLock = new();

        /**
	 * For a non-blocking result set we simply get all results in one go.  This means
	 * that the result size will be equal to the amount of rows in the results.  However,
	 * if we want to mimic a blocking result set we limit our amount of rows downloaded
	 * per go and re-fetch more once we exhausted the return data set.  It does mean
	 * that the query results is evaluated up to the point we retrieve the last block,
	 * or that we close the result set.
	 */
        internal const int DEF_FETCHSIZE = 250;

        /**
	 * The languages for which the database supports a different interface.
	 * Currently only SQL language is supported.
	 */
        internal const int LANG_SQL = 0;
        internal readonly int _lang;
        /**
	 * Controls whether we should perform auto-commit.
	 * @see {@link #SetAutoCommit}
	 */
        internal bool _autoCommit = true;
        /**
	 * Controls whether the connection to MonetDB has been dropped or not.
	 * By default it is true until the connection has been opened.
	*/
        internal bool _closed = true;
        /* a copy of the mapi handle (to allow independent closes) */
        internal MapiSocket? _mapi;

        internal object _mapiLock = new();

        private string? _hostName;

        private string? _database;
        private string? _password;
        private string? _userName;

        internal readonly StartOfHeaderParser _sohp = new();

        /* keep track of any warnings we already produced */
        private readonly List<(string reason, string sqlstate)> _warnings = new();
        private int _readTimeout;
        private int _writeTimeout;
        private int _port;
        private int _so_timeout;

        internal int _curReplySize = -1;

        internal string[] _queryTemplate = new string[3];
        internal string[] _commandTemplate = new string[3];
        internal int _lastSetQueryTimeout;
        private ILogger? _logger;
        private bool _disposed;

        public MonetConnection()
        {
        }

        public MonetConnection(ILogger? logger = null)
        {
            _logger = logger;
        }

        public MonetConnection(string? connectionString, ILogger? logger = null)
            : this(logger)
        {
            ConnectionString = connectionString;
        }


        internal BufferedMCLReader? _mclReader;
        internal BufferedMCLWriter? _mclWriter;

        public override string? ConnectionString
        {
            get => _connectionString;
            set
            {
                // The string can be assigned once per instance. The first assignment stores it
                // even when it is null, and a second assignment throws.
                if (_connectionString == null)
                    _connectionString = value;
                else
                    throw new InvalidOperationException("Connection string is not allowed to be set twice.");

                // Keys are matched case-insensitively by DbConnectionStringBuilder. Absent keys
                // leave the earlier field values unchanged, so host, user, password and database
                // may remain null.
                ParseConnectionString(value);
            }
        }

        public override string Database => throw new NotSupportedException();
        public override string DataSource => throw new NotSupportedException();

        public override string ServerVersion => throw new NotSupportedException();

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public override ConnectionState State => _state;

        public override void Close()
        {
            // _closed, not _state, decides whether closing does anything. A connection that never
            // finished opening has no effect here.
            if (_closed) return;

            if (_mapi != null)
            {
                _mapi.Close();
                _mapi = null;
            }

            _closed = true;
            _state = ConnectionState.Closed;
            _logger?.Debug("MonetDb connection closed.");
        }

        public override void Open()
        {
            if (_state == ConnectionState.Open)
                throw new InvalidOperationException("Connection is already open.");

            // Opening holds the shared read lock, so any code that takes MaintenanceLock for
            // writing waits until in-flight opens finish, and no open can begin while that write
            // lock is held.
            MaintenanceLock.EnterReadLock();
            try
            {
                _state = ConnectionState.Connecting;
                /* get a new connection (socket or whatever it will be based on) */
                _mapi = new MapiSocket();
                _mapi.SetDatabase(_database);
                // The socket timeout is applied before Connect so that it also bounds the
                // handshake.
                _mapi.SetSoTimeout(_so_timeout);


                if (_logger is not null) _mapi.Debug(_logger);
                var warns =
                    _mapi.Connect(_hostName, _port, _userName, _password);
                // Connect warnings are stored with SQL state 01M02, and they accumulate across
                // repeated opens because the list is never cleared.
                if (warns != null && warns.Any())
                    _warnings.AddRange(warns.Select(w => (w, "01M02")));

                _mclReader = _mapi.GetReader();
                _mclWriter = _mapi.GetWriter();

                /* wait for the prompt */
                var err = _mclReader.WaitForPrompt();
                // If the first prompt reports an error, the state remains Connecting and _mapi
                // remains assigned; _closed stays true, so a later Close returns early.
                if (err != null)
                {
                    throw new InvalidOperationException($"Failed to connect to MonetDb. {err}");
                }

                _queryTemplate[0] = "s";
                _queryTemplate[1] = "\n;";
                _queryTemplate[2] = "\n;\n";
                _commandTemplate[0] = "X";
                _commandTemplate[1] = "";
                // The templates are filled only here, so SendCommand must not run before a
                // successful Open.
                _commandTemplate[2] = null;

                _state = ConnectionState.Open;
                _closed = false;
                _logger?.Debug("MonetDb connection opened.");
            }
            finally
            {
                MaintenanceLock.ExitReadLock();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Close();
                }

                base.Dispose(disposing);
                _disposed = true;
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection is not open");
            }

            // Unspecified is treated as Serializable, the only accepted level. Even that level
            // ends in NotSupportedException, so no transaction object is ever returned.
            if (isolationLevel == IsolationLevel.Unspecified)
            {
                isolationLevel = IsolationLevel.Serializable;
            }

            if (isolationLevel != IsolationLevel.Serializable)
            {
                throw new ArgumentException($"Isolation level {isolationLevel} is not supported", nameof(isolationLevel));
            }

            throw new NotSupportedException();
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateStatement();
        }


        public static int GetSeqCounter()
        {
            // The increment is atomic, so concurrent callers each receive a distinct value,
            // starting from 1.
            return Interlocked.Increment(ref _seqCounter);
        }

        /// <summary>
        /// <b>Internal function</b> for testing purposes<br/><br/>
        /// Ask the latest value of the sequence counter.
        /// </summary>
        /// <returns>the latest counter number</returns>
        public static int PeekSeqCounter()
        {
            // This is a plain read with no increment, so under concurrency it may already be
            // outdated when it is returned.
            return _seqCounter;
        }

        private void ParseConnectionString(string? connectionString)
        {
            var csb = new DbConnectionStringBuilder();
            csb.ConnectionString = connectionString;
            csb.TryGetValue("host", out object? host);
            csb.TryGetValue("database", out object? database);
            csb.TryGetValue("username", out object? user);
            csb.TryGetValue("password", out object? password);
            csb.TryGetValue("port", out object? port);
            if (host != null)
                _hostName = (string)host;
            if (user != null)
                _userName = (string)user;
            if (password != null)
                _password = (string)password;
            if (database != null)
                _database = (string)database;
            // The port goes through ToString and int.Parse, so a non-numeric value throws here
            // while the connection string is being set. Without a port key it stays 0.
            if (port != null)
                _port = int.Parse(port.ToString());
            // so_timeout must be a string holding a positive integer. Anything else, including
            // zero, a negative value or a missing key, falls back to 240 seconds, which is 240000
            // milliseconds.
            _so_timeout = csb.TryGetValue("so_timeout", out object soTimeout) &&
                          soTimeout is string soTimeoutString &&
                          int.TryParse(soTimeoutString, out int soTimeoutInt) &&
                          soTimeoutInt > 0
                ? soTimeoutInt
                : (int)TimeSpan.FromSeconds(240).TotalMilliseconds;
        }

        /**
	 * Sends a control command (called by MonetCommand), should not be
	 * used externally.
	 *
	 * @param command The command to send to the server
	 * @throws SQLException If a database error occurs
	 */
        internal void SendControlCommand(string command)
        {
            SendCommand(command, false);
        }

        private void SendCommand(string command, bool usequeryTempl)
        {
            lock (_mapiLock)
            {
                try
                {
                    /* the query template or the command template is used as
				 * wrapper for the given command. */
                    _mclWriter!.WriteLine((usequeryTempl ? _queryTemplate[0] : _commandTemplate[0]) + command
                        + (usequeryTempl ? _queryTemplate[1] : _commandTemplate[1]));

                    /* get the reply, ignore result */
                    var answer = _mclReader!.WaitForPrompt();
                    // WaitForPrompt returns null on success. Any other reply is split as a
                    // five-character SQL state, one separator character, then the message from
                    // index 6 onward.
                    if (answer != null)
                    {
                        throw new SQLException(answer.Substring(6),
                            answer.Substring(0, 5));
                    }
                }
                catch (System.Net.Sockets.SocketException)
                {
                    /* there's not much we can do here, except telling the
				 * client something went horribly wrong */
                    Close();
                    // A socket failure leaves the stream in an unknown state, so the connection is
                    // closed before throwing and later calls fail in CheckNotClosed.
                    throw new SQLNonTransientConnectionException("connection timed out", "08M33");
                }
                catch (SQLException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new SQLNonTransientConnectionException(
                        e.Message, "08000");
                }
            }
        }

        public void SetAutoCommit(bool autoCommit)
        {
            CheckNotClosed();
            // The command is sent only when the value changes. The local flag is updated only
            // after the server accepts the command, so a failure leaves it as it was.
            if (_autoCommit != autoCommit)
            {
                // Convert.ToInt32 produces "auto_commit 1" for true and "auto_commit 0" for false.
                SendControlCommand($"auto_commit {Convert.ToInt32(autoCommit)}");
                _autoCommit = autoCommit;
            }
        }

        private void CheckNotClosed()
        {
            // Disposal is checked first, so a disposed connection reports ObjectDisposedException
            // rather than the M1M20 closed error.
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(MonetConnection));
            }
            if (_closed)
            {
                throw new SQLException("Connection is closed", "M1M20");
            }
        }

        internal void AddWarning(string reason, string sqlstate)
        {
            _warnings.Add((reason, sqlstate));
        }

        internal MonetCommand CreateStatement()
        {
            var stmt = new MonetCommand(this,
                (int)MonetResultSetType.RESULT_SET_TYPE_FORWARD_ONLY,
                (int)MonetResultSetConcurrency.RESULT_SET_CONCUR_READ_ONLY,
                MonetHoldability.CLOSE_CURSORS_AT_COMMIT);
            // Only positive timeouts are copied, so a zero timeout leaves the command's own
            // default in place.
            if (_readTimeout > 0)
                stmt.CommandReadTimeout = _readTimeout;
            if (_writeTimeout > 0)
                stmt.CommandWriteTimeout = _writeTimeout;
            return stmt;
        }

        public int CommandReadTimeout
        {
            get
            {
                // While a socket exists, its timeout takes precedence and is cached, so the value
                // survives after Close sets _mapi to null.
                if (_mapi != null)
                {
                    _readTimeout = _mapi.ReadTimeout;
                }
                return _readTimeout;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value), "command read timeout can't be negative");
                if (_mapi != null)
                {
                    // A value set before Open is kept only in the field. Open does not push it to
                    // the new socket, though CreateStatement still hands it to new commands.
                    _mapi.ReadTimeout = value;
                }
                _readTimeout = value;
            }
        }

        public int CommandWriteTimeout
        {
            get
            {
                if (_mapi != null)
                {
                    _writeTimeout = _mapi.WriteTimeout;
                }
                return _writeTimeout;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value), "command write timeout can't be negative");
                if (_mapi != null)
                {
                    // As with the read timeout, a value set before Open is stored only locally and
                    // is not applied to the socket that Open creates.
                    _mapi.WriteTimeout = value;
                }
                _writeTimeout = value;
            }
        }
    }
}
