/*
 * Wraps an ADO.NET DbCommand behind the semantic-model command interface and wraps each reader it
 * opens so that columns appear in the order, names and types given by a DataField array. The
 * command adapter forwards text, timeout and type to the inner command, and accepts only
 * relational connection and transaction wrappers, attaching their underlying ADO.NET objects to
 * it. ExecuteReader passes the raw reader through the provider factory and then into
 * DataReaderAdapter, which resolves each field's position once at construction and remaps indices
 * afterwards. With no field array, the reader adapter passes every call straight through.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using System;
  using System.Data.Common;
  using GrapeCity.DataModel.SemanticModeling.Data;
  using GrapeCity.DataModel.SemanticModeling.RelationalModel;
  using GrapeCity.DataModel.RelationalProvider.Data;
  using IDbCommand = GrapeCity.DataModel.SemanticModeling.Data.IDbCommand;
  using DbTransaction = GrapeCity.DataModel.SemanticModeling.RelationalModel.DbTransaction;
  using DbCommand = System.Data.Common.DbCommand;

  internal sealed class DbCommandAdapter : IDbCommand
  {
    private readonly DbCommand _command;
    private readonly DataProviderFactory _factory;
    private readonly DataField[] _fields;
    private readonly DataParameterCollection _parameters;
    /// <summary>
    /// These hold the wrappers, while the inner command holds only their underlying ADO.NET
    /// objects; Dispose clears both references.
    /// </summary>
    private IRelationalDbConnection _connection;
    private IRelationalDbTransaction _transaction;

    public DbCommandAdapter(DbCommand command, DataField[] fields, DbTransaction transaction, DataProviderFactory factory)
    {
      if (command == null)
        throw new ArgumentNullException(nameof(command));
      if (factory == null)
        throw new ArgumentNullException(nameof(factory));
      _command = command;
      _fields = fields;
      _transaction = transaction;
      _factory = factory;
      // The transaction is stored as an IRelationalDbTransaction so its underlying transaction can
      // be attached here; a null transaction leaves the inner command's Transaction untouched.
      if (_transaction != null)
        _command.Transaction = _transaction.UnderlayingTransaction;
      // Built over the inner command's own parameter collection, so it works on the same
      // parameters the command sends.
      _parameters = new DataParameterCollection(_command.Parameters);
    }

    public string CommandText { get => _command.CommandText; set => _command.CommandText = value; }

    public int CommandTimeout { get => _command.CommandTimeout; set => _command.CommandTimeout = value; }

    public CommandType CommandType { get => ConvertExtensions.Convert(_command.CommandType); set => _command.CommandType = ConvertExtensions.Convert(value); }

    /// <summary>
    /// Any value that is not an IRelationalDbConnection, including null, throws before _connection
    /// changes; otherwise the inner command receives the underlying connection.
    /// </summary>
    public IDbConnection Connection { get => _connection; set { _connection = value as IRelationalDbConnection ?? throw new ArgumentException("Connection must implement IRelationalDbConnection interface."); _command.Connection = _connection.UnderlayingConnection; } }

    public IDbTransaction Transaction { get => _transaction; set { _transaction = value as IRelationalDbTransaction ?? throw new ArgumentException("Transaction must implement IRelationalDbTransaction interface."); _command.Transaction = _transaction.UnderlayingTransaction; } }

    public IDataParameterCollection Parameters => _parameters;

    public IDataParameter CreateParameter() => _factory.CreateParameter();

    public void Cancel() => _command.Cancel();

    /// <summary>
    /// The factory turns the raw ADO.NET reader into the semantic reader interface, and the adapter
    /// then remaps its columns by _fields, or passes them through when _fields is null.
    /// </summary>
    public IDataReader ExecuteReader() => new DataReaderAdapter(_factory.CreateDataReader(_command.ExecuteReader()), _fields);

    public IDataReader ExecuteReader(CommandBehavior commandBehavior) => new DataReaderAdapter(_factory.CreateDataReader(_command.ExecuteReader(ConvertExtensions.Convert(commandBehavior))), _fields);

    /// <summary>
    /// Disposes the inner command only; the connection and transaction are not disposed, just
    /// released from this adapter.
    /// </summary>
    public void Dispose()
    {
      _command.Dispose();
      _connection = null;
      _transaction = null;
    }
  }

  // serves the purpose of arranging field order depending on data fields
  internal sealed class DataReaderAdapter : IDataReader
  {
    private readonly IDataReader _dataReader;
    private readonly DataField[] _dataFields;
    private readonly int[] _indices;

    public DataReaderAdapter(IDataReader dataReader, DataField[] dataFields)
    {
      if (dataReader == null)
        throw new ArgumentNullException(nameof(dataReader));
      _dataReader = dataReader;
      _dataFields = dataFields;
      if (_dataFields != null)
      {
        // Example: fields [B, A] over a reader whose columns are A, B give _indices [1, 0], so
        // field 0 is read from column 1.
        _indices = new int[_dataFields.Length];
        for (int i = 0; i < _dataFields.Length; i++)
          _indices[i] = _dataReader.GetOrdinal(_dataFields[i].Name);
      }
    }

    public void Dispose() => _dataReader.Dispose();

    /// <summary>
    /// With a field array, underlying columns not named in it are hidden from callers.
    /// </summary>
    public int FieldCount => _dataFields == null ? _dataReader.FieldCount : _dataFields.Length;

    public Type GetFieldType(int fieldIndex)
    {
      // A declared field type wins; a null Type falls back to the underlying column's type at the
      // mapped position.
      return _dataFields == null ? _dataReader.GetFieldType(fieldIndex) : (_dataFields[fieldIndex].Type ?? _dataReader.GetFieldType(_indices[fieldIndex]));
    }

    /// <summary>
    /// The exposed name is the field's Alias, while the constructor looks columns up by Name.
    /// </summary>
    public string GetName(int fieldIndex) => _dataFields == null ? _dataReader.GetName(fieldIndex) : _dataFields[fieldIndex].Alias;

    public int GetOrdinal(string fieldName) => _dataFields == null ? _dataReader.GetOrdinal(fieldName) : DataFields.IndexOf(_dataFields, fieldName);

    // returns index of the field in the underlying reader (if no mapping exists, just fieldIndex)
    private int GetNativeIndex(int fieldIndex) => (_indices == null || fieldIndex >= _indices.Length) ? fieldIndex : _indices[fieldIndex];

    public object GetValue(int fieldIndex)
    {
      // Indices past the end of the mapping are passed through unchanged.
      int index = GetNativeIndex(fieldIndex);
      if (_dataFields != null)
      {
        var type = _dataFields[fieldIndex].Type;
        // Untyped or object-typed fields return the raw value without conversion.
        if (type != null && type != typeof(object))
          return ConvertTo(_dataReader.GetValue(index), type);
      }
      return _dataReader.GetValue(index);
    }

    /// <summary>
    /// The nested reader is wrapped with no fields, so its columns keep their native order and
    /// names.
    /// </summary>
    public IDataReader GetData(int fieldIndex) => new DataReaderAdapter(_dataReader.GetData(GetNativeIndex(fieldIndex)), null);

    public System.Collections.Generic.IEnumerable<GrapeCity.DataModel.SemanticModeling.Data.Definition.SchemaItem> GetSchema() => _dataReader.GetSchema();

    public bool Read() => _dataReader.Read();

    public bool NextResult() => _dataReader.NextResult();

    private static object ConvertTo(object value, Type type)
    {
      // Null and DBNull are returned as they are, so Convert.ChangeType is never given them.
      if (value == null || value is DBNull)
        return value;
      if (type == typeof(DateTime))
      {
        if (value is DateTimeOffset)
          return ((DateTimeOffset)value).DateTime;
        if (value is TimeSpan)
          return new DateTime().Add((TimeSpan)value);
      }
      // Other values go through Convert.ChangeType, which throws when the value cannot be
      // converted to the requested type.
      return Convert.ChangeType(value, type);
    }
  }
}
