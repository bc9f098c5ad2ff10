using System;
using System.Collections;

// The data-access contract of the semantic model data provider, as its callers (the dataset
// plug-in, the semantic server library) use it.
namespace GrapeCity.SemanticModelDataProvider.Extensibility.Data
{
    public enum CommandType
    {
        Text,
        StoreProcedure,
        TableList
    }

    public enum CommandBehavior
    {
        Default,
        SingleResult,
        SequentialAccess,
        CloseConnection
    }

    public interface IDataParameter
    {
        string ParameterName { get; set; }

        object Value { get; set; }
    }

    public interface IDataParameterCollection : IEnumerable
    {
        int Add(IDataParameter parameter);
    }

    public interface IDataReader : IDisposable
    {
        int FieldCount { get; }

        bool Read();

        Type GetFieldType(int fieldIndex);

        string GetName(int fieldIndex);

        int GetOrdinal(string fieldName);

        object GetValue(int fieldIndex);

        IDataReader GetData(int fieldIndex);
    }

    public interface IDbTransaction : IDisposable
    {
        void Commit();

        void Rollback();
    }

    public interface IDbCommand : IDisposable
    {
        string CommandText { get; set; }

        CommandType CommandType { get; set; }

        IDataParameterCollection Parameters { get; }

        IDataParameter CreateParameter();

        IDataReader ExecuteReader();

        IDataReader ExecuteReader(CommandBehavior behavior);
    }

    public interface IDbConnection : IDisposable
    {
        string ConnectionString { get; set; }

        void Open();

        void Close();

        IDbTransaction BeginTransaction();

        IDbCommand CreateCommand();
    }
}
