/*
 * Defines a provider-neutral data access layer shaped like ADO.NET: connections create commands
 * and transactions, commands run to produce readers, and readers expose rows through IDataRecord
 * and schema as SchemaItem sequences. The relational interfaces expose the underlying
 * System.Data.Common objects, and ConvertExtensions translates these enums to and from
 * System.Data.
 */
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.DataModel.SemanticModeling.Data;
public interface IDbCommand : IDisposable
{
	string CommandText { get; set; }
	int CommandTimeout { get; set; }
	CommandType CommandType { get; set; }
	IDbConnection? Connection { get; set; }
	IDbTransaction? Transaction { get; set; }
	IDataParameterCollection Parameters { get; }
	IDataParameter CreateParameter();
	IDataReader ExecuteReader();
	IDataReader ExecuteReader(CommandBehavior commandBehavior);
	void Cancel();
}
/// <summary>
/// Only three kinds of command exist. ConvertExtensions maps each to the System.Data member of the
/// same name and throws for any other value.
/// </summary>
public enum CommandType
{
	StoredProcedure, TableDirect, Text
}
/// <summary>
/// Narrower than System.Data.ConnectionState; transient states are folded into Closed or Open when
/// converting.
/// </summary>
public enum ConnectionState
{
	Closed, Open, Broken
}
public interface IDbConnection : IDisposable
{
	string ConnectionString { get; set; }
	int ConnectionTimeout { get; }
	ConnectionState State { get; }
	string DataSource { get; }
	void Open();
	IDbTransaction BeginTransaction();
	IDbCommand CreateCommand();
	void Close();
	IEnumerable<SchemaItem> GetDataSourceSchema(SchemaType schemaType);
	IEnumerable<SchemaItem> GetDataSourceSchema(SchemaType schemaType, ISchemaFilter filter);
}
public interface IDbTransaction : IDisposable
{
	void Commit();
	void Rollback();
}
public interface IDataParameter
{
	string Name { get; set; }
	object? Value { get; set; }
}
public interface IRelationalDataParameter : IDataParameter
{
	System.Data.Common.DbParameter NativeParameter { get; }
}
public interface IDataParameterCollection : IEnumerable<IDataParameter>
{
	void Add(IDataParameter parameter);
}
public interface IRelationalDbTransaction : IDbTransaction, IDisposable
{
	System.Data.Common.DbTransaction UnderlayingTransaction { get; }
}
/// <summary>
/// Values combine with bitwise OR, and only these six flags survive conversion to
/// System.Data.CommandBehavior.
/// </summary>
[Flags]
public enum CommandBehavior
{
	Default = 0,
	SchemaOnly = 1,
	KeyInfo = 2,
	SingleResult = 4,
	SingleRow = 8,
	CloseConnection = 0x10,
	SequentialAccess = 32
}
/// <summary>
/// Read advances to the next row and NextResult to the next result set, while the reader itself
/// serves as the current row's IDataRecord.
/// </summary>
public interface IDataReader : IDataRecord, IDisposable
{
	IEnumerable<SchemaItem> GetSchema();
	bool Read();
	bool NextResult();
}
public interface IDataRecord
{
	int FieldCount { get; }
	Type GetFieldType(int fieldIndex);
	string GetName(int fieldIndex);
	int GetOrdinal(string fieldName);
	object GetValue(int fieldIndex);
	IDataReader? GetData(int fieldIndex);
}
/// <summary>
/// Flags of the schema objects to read; the plural names are the same single kinds. A value
/// combining kinds is read kind by kind (SchemaProvider.GetSchema).
/// </summary>
[Flags]
public enum SchemaType
{
	Table = 1,
	View = 2,
	Procedure = 4,
	Index = 8,
	ForeignKey = 16,
	Column = 32,
	Tables = Table,
	Views = View,
	Procedures = Procedure,
	StoredProcedures = Procedure,
	Indexes = Index,
	ForeignKeys = ForeignKey,
	TablesWithColumns = Table | Column,
	Full = Table | View | Procedure | Index | ForeignKey | Column
}
