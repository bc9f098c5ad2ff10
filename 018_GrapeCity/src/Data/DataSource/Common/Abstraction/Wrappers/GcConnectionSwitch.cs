/*
 * A DbConnection that defers choosing its real connection. The first member that needs
 * UnderlyingConnection calls the subclass's ChooseConnection with the current connection string,
 * under a lock with a second null check, so concurrent first calls create one connection. Almost
 * every DbConnection member, including the unified schema interface, then forwards to the chosen
 * connection and is sealed, so subclasses only supply the choice. Members that DbConnection keeps
 * protected are reached on the chosen connection through reflection. Setting ConnectionString
 * before the choice only stores it; after the choice it is also pushed into the chosen connection.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Data.DataSource.Common.Abstraction.Wrappers
{
  public abstract class GcConnectionSwitch : DbConnection, IGetUnifiedSchema
  {
    private readonly object _lock = new();
    private DbConnection _underlyingConnection;
    private string _connectionString;

    protected GcConnectionSwitch() { }

    protected GcConnectionSwitch(string connectionString) => ConnectionString = connectionString;

    /// <summary>
    /// Reading this property creates the connection, so even Database, State or Close need a
    /// non-empty ConnectionString first and throw otherwise.
    /// </summary>
    internal DbConnection UnderlyingConnection => this.GetOrCreateUnderlyingConnection();

    private DbConnection GetOrCreateUnderlyingConnection()
    {
      if (this._underlyingConnection == null)
      {
        lock (this._lock)
        {
          if (this._underlyingConnection == null)
          {
            // An unset string and a null result from ChooseConnection both throw and leave the
            // field null, so a later call tries again.
            if (string.IsNullOrEmpty(this.ConnectionString))
              throw new Exception("Can not create underlying connection for connection switch because ConnectionString is not set.");
            _underlyingConnection = this.ChooseConnection(ConnectionString);
            if (_underlyingConnection == null)
              throw new Exception("Can not create underlying connection for connection switch.");
          }
        }
      }
      return this._underlyingConnection;
    }

    /// <inheritdoc />
    public override sealed string ConnectionString
    {
      get => this._connectionString;
      set
      {
        _connectionString = value;
        // A change after the choice does not run ChooseConnection again; the chosen connection
        // just receives the new string.
        if (_underlyingConnection != null)
          _underlyingConnection.ConnectionString = value;
      }
    }

    protected override sealed DbCommand CreateDbCommand() => this.UnderlyingConnection.CreateCommand();

    protected abstract DbConnection ChooseConnection(string connectionString);

    protected override sealed void Dispose(bool disposing)
    {
      // Reads the field directly, so a switch that never chose a connection does not create one
      // just to dispose it.
      if (_underlyingConnection != null)
      {
        _underlyingConnection.Dispose();
        GC.SuppressFinalize(_underlyingConnection);
      }

      base.Dispose(disposing);
      GC.SuppressFinalize(this);
    }

    /// <inheritdoc />
    public override string Database => this.UnderlyingConnection.Database;

    /// <inheritdoc />
    public override string DataSource => this.UnderlyingConnection.DataSource;

    /// <inheritdoc />
    public override string ServerVersion => this.UnderlyingConnection.ServerVersion;

    /// <inheritdoc />
    public override ConnectionState State => this.UnderlyingConnection.State;

    /// <inheritdoc />
    public override void ChangeDatabase(string databaseName) => this.UnderlyingConnection.ChangeDatabase(databaseName);

    /// <inheritdoc />
    public override sealed void Open() => this.UnderlyingConnection.Open();

    /// <inheritdoc />
    public override sealed void Close() => this.UnderlyingConnection.Close();

    protected override sealed DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel) => this.UnderlyingConnection.BeginTransaction(isolationLevel);

    /// <inheritdoc />
    public override sealed int ConnectionTimeout => this.UnderlyingConnection.ConnectionTimeout;

    /// <inheritdoc />
    public override sealed void EnlistTransaction(Transaction transaction) => this.UnderlyingConnection.EnlistTransaction(transaction);

    /// <inheritdoc />
    public override sealed DataTable GetSchema() => this.UnderlyingConnection.GetSchema();

    /// <inheritdoc />
    public override sealed DataTable GetSchema(string collectionName) => this.UnderlyingConnection.GetSchema(collectionName);

    /// <inheritdoc />
    public override sealed DataTable GetSchema(string collectionName, string[] restrictionValues) => this.UnderlyingConnection.GetSchema(collectionName, restrictionValues);

    /// <summary>
    /// The chosen connection must implement IGetUnifiedSchema, or the cast throws.
    /// </summary>
    DataTable IGetUnifiedSchema.GetSchema() => ((IGetUnifiedSchema)this.UnderlyingConnection).GetSchema();
    DataTable IGetUnifiedSchema.GetSchema(string collectionName) => ((IGetUnifiedSchema)this.UnderlyingConnection).GetSchema(collectionName);
    DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) => ((IGetUnifiedSchema)this.UnderlyingConnection).GetSchema(collectionName, restrictionValues);

    /// <inheritdoc />
    public override sealed Task OpenAsync(CancellationToken cancellationToken) => this.UnderlyingConnection.OpenAsync(cancellationToken);

    /// <inheritdoc />
    public override sealed object InitializeLifetimeService() => this.UnderlyingConnection.InitializeLifetimeService();

    /// <inheritdoc />
    public sealed override ISite Site { get => base.Site; set => base.Site = value; }
    /// <summary>
    /// CallerMemberName passes "CanRaiseEvents" as the property name, so the value is read from the
    /// chosen connection's non-public property of the same name. DbProviderFactory works the same
    /// way.
    /// </summary>
    protected override sealed bool CanRaiseEvents => (bool)this.GetProtectedProperty();

    protected override sealed DbProviderFactory DbProviderFactory => this.GetProtectedProperty() as DbProviderFactory;

    protected override sealed object GetService(Type service) => this.GetProtectedMethod("GetService", service);

    /// <summary>
    /// The method runs on the chosen connection, so handlers on that connection are notified, not
    /// handlers added to this switch.
    /// </summary>
    protected override sealed void OnStateChange(StateChangeEventArgs stateChange) => this.GetProtectedMethod("OnStateChange", stateChange);

    public override sealed event StateChangeEventHandler StateChange;

    private object GetProtectedProperty([CallerMemberName] string property = null) => this.UnderlyingConnection.GetType().GetProperty(property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(this.UnderlyingConnection);

    /// <summary>
    /// Looks the method up by name among non-public instance methods of the connection's runtime
    /// type; void methods yield null, others return their result.
    /// </summary>
    private object GetProtectedMethod(string method, params object[] parameters)
    {
      var m = this.UnderlyingConnection.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
      if (m.ReturnType == typeof(void))
      {
        m.Invoke(this.UnderlyingConnection, parameters);
        return null;
      }
      else
        return m.Invoke(this.UnderlyingConnection, parameters);
    }
  }
}
