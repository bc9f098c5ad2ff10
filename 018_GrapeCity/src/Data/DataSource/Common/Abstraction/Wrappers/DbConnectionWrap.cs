/*
 * A generic DbConnection that forwards its work to an inner provider connection built by the
 * subclass, and adds two custom keys to the connection string. The string constructor and the
 * ConnectionString setter both strip CommandTimeOut and ReaderCachedRows entries before handing
 * the rest to the inner connection, while the getter returns the string as given. The parsed
 * timeout is then applied to each command made through CreateDbCommand, which gets the command
 * from the subclass and points it at this wrapper. Most other members pass straight through to
 * UnderlyingConnection, some with debug logging.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Text.RegularExpressions;
using GrapeCity.Data.DataSource.Common.DataType;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using Serilog;

namespace GrapeCity.Data.DataSource.Common.Abstraction.Wrappers {
  public abstract class DbConnectionWrap<TInnerConnection, TInnerCommand, TInnerParameter> : DbConnection
    where TInnerConnection : DbConnection, new()
    where TInnerCommand : DbCommand, new()
    where TInnerParameter : DbParameter {
    protected ILogger Logger = Log.ForContext<TInnerConnection>();
    private string _connectionTypeName = typeof(TInnerConnection).Name;
    private string _commandTypeName = typeof(TInnerCommand).Name;

    /// <summary>
    /// 全局命令超时
    /// </summary>
    public TimeSpan? OverallCommandTimeout { get; protected set; }
    public int? OverallReaderCachedRows { get; protected set; }
    public virtual bool EnableReaderCache => false;

    /// <summary>
    /// 构造函数
    /// </summary>
    public DbConnectionWrap() {
      // Without a string, both parsed settings stay null and the subclass builds the inner
      // connection on its own.
      UnderlyingConnection = CreateInnerConnection();
      Logger?.Debug($"'{this._connectionTypeName}' Connection created.");
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public DbConnectionWrap(string connectionString) {
      // The timeout is removed first, and ReaderCachedRows is then searched in the reduced string.
      // Example: "Server=x;CommandTimeOut=30;ReaderCachedRows=100" yields a 30 second timeout and
      // 100 rows, and the inner connection gets "Server=x;". If EnableReaderCache is false, the
      // ReaderCachedRows entry throws instead.
      string cs;
      (cs, OverallCommandTimeout) = ParseCommandTimeOut(connectionString);
      (cs, OverallReaderCachedRows) = ParseReaderCachedRows(cs);
      _connectionString = connectionString;
      UnderlyingConnection = CreateInnerConnection(cs);
      Logger?.Debug($"'{this._connectionTypeName}' Connection created.");
    }

    protected override DbCommand CreateDbCommand() {
      var command = CreateDbCommandWrap();
      command.Connection = this;

      if (this.OverallCommandTimeout.HasValue) {
        // Commands keep the timeout given by the subclass's command wrap unless the connection
        // string supplied one.
        command.CommandTimeout = (int)(this.OverallCommandTimeout.Value.TotalSeconds);
      }

      return command;
    }

    private string _connectionString;
    public override string ConnectionString {
      get => this._connectionString;
      set {
        string cs;
        (cs, OverallCommandTimeout) = ParseCommandTimeOut(value);
        (cs, OverallReaderCachedRows) = ParseReaderCachedRows(cs);
        this._connectionString = value;
        // Only the reduced string reaches the inner connection. Both parsed settings are replaced,
        // so a new string without CommandTimeOut clears an earlier timeout.
        UnderlyingConnection.ConnectionString = cs;
        Logger?.Debug("Connection string set to [ENCRYPTED DATA].");
      }
    }
    /// <summary>
    /// Matches a positive integer with no leading zero, followed by a semicolon or the end of the
    /// string. CommandTimeOut=0 or a negative value is not matched, so it stays in the string
    /// passed on.
    /// </summary>
    private static readonly Regex _commandTimeoutRegex = new Regex(@"CommandTimeOut\s*=\s*(?<timeout>[1-9]\d*)\s*(;|$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    private static (string cs, TimeSpan? timeout) ParseCommandTimeOut(string connectionString) {
      if (connectionString == null)
        return (null, null);
      var match = _commandTimeoutRegex.Match(connectionString);
      if (match.Success) {
        // Every matching entry is removed, but the timeout is taken from the first match only.
        var csWithoutTimeout = _commandTimeoutRegex.Replace(connectionString, (Match match) => {
          return "";
        });
        // TryParse fails only when the digits overflow int; the entry is still dropped, but no
        // timeout is set.
        if (int.TryParse(match.Groups["timeout"].Value, out int timeout)) {
          return (csWithoutTimeout, TimeSpan.FromSeconds(timeout));
        }
        return (csWithoutTimeout, null);
      }
      return (connectionString, null);
    }

    private static readonly Regex _readerCachedRowsRegex = new Regex(@"ReaderCachedRows\s*=\s*(?<rows>[1-9]\d*)\s*(;|$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    private (string cs, int? rows) ParseReaderCachedRows(string connectionString) {
      if (connectionString == null)
        return (null, null);
      var match = _readerCachedRowsRegex.Match(connectionString);
      if (match.Success) {
        var csWithoutRCR = _readerCachedRowsRegex.Replace(connectionString, (Match m) => {
          return "";
        });
        // The error E_60054 is raised before any return, so a connection type without reader cache
        // rejects the key rather than ignoring it.
        if (!this.EnableReaderCache) {
          throw new GcException(GcErrorCode.E_60054);
        }
        if (int.TryParse(match.Groups["rows"].Value, out int rows) && rows > 0) {
          return (csWithoutRCR, rows);
        }
        return (csWithoutRCR, null);
      }
      return (connectionString, null);
    }

    public TInnerConnection UnderlyingConnection { get; }

    public override string Database => this.UnderlyingConnection.Database;

    public override string DataSource => this.UnderlyingConnection.DataSource;

    public override string ServerVersion => this.UnderlyingConnection.ServerVersion;

    public override ConnectionState State => this.UnderlyingConnection.State;

    public override void ChangeDatabase(string databaseName) => this.UnderlyingConnection.ChangeDatabase(databaseName);

    public override void Open() {
      this.UnderlyingConnection.Open();
      Logger?.Debug($"'{this._connectionTypeName}' connection opened.");
    }

    public override void Close() {
      this.UnderlyingConnection.Close();
      Logger?.Debug($"'{this._connectionTypeName}' connection closed.");
    }

    protected abstract TInnerConnection CreateInnerConnection();
    protected abstract TInnerConnection CreateInnerConnection(string connectionString);
    protected abstract DbCommandWrap<TInnerConnection, TInnerCommand, TInnerParameter> CreateDbCommandWrap();
    protected override DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel) => this.UnderlyingConnection.BeginTransaction(isolationLevel);

    /// <summary>
    /// The inner connection is disposed whatever the value of the disposing flag.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (this.UnderlyingConnection != null) {
        this.UnderlyingConnection.Dispose();
        GC.SuppressFinalize(this.UnderlyingConnection);
      }

      base.Dispose(disposing);
      GC.SuppressFinalize(this);
    }

    public override int ConnectionTimeout => this.UnderlyingConnection.ConnectionTimeout;

    public override void EnlistTransaction(Transaction transaction) => this.UnderlyingConnection.EnlistTransaction(transaction);

    public override DataTable GetSchema() => this.UnderlyingConnection.GetSchema();

    public override DataTable GetSchema(string collectionName) => this.UnderlyingConnection.GetSchema(collectionName);

    public override DataTable GetSchema(string collectionName, string[] restrictionValues) => this.UnderlyingConnection.GetSchema(collectionName, restrictionValues);

    /// <summary>
    /// The log entry is written when the task is created, not when the open finishes.
    /// </summary>
    public override Task OpenAsync(CancellationToken cancellationToken) {
      var task = UnderlyingConnection.OpenAsync(cancellationToken);
      Logger?.Debug($"Task created for opening '{_connectionTypeName}' connection.");
      return task;
    }

    public override object InitializeLifetimeService() => this.UnderlyingConnection.InitializeLifetimeService();
  }
}
