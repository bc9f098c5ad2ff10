// Stand-in for the SAP HANA vendor driver (Sap.Data.Hana.Core.v2.1): command and parameters. A
// command needs an open connection, which the stand-in never has, so executing fails.
using System.Collections;
using System.Data;
using System.Data.Common;

namespace Sap.Data.Hana
{
    public sealed class HanaCommand : DbCommand
    {
        private readonly HanaParameterCollection _parameters = new HanaParameterCollection();

        public override string CommandText { get; set; } = string.Empty;
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => _parameters;

        public new HanaParameter CreateParameter() => new HanaParameter();
        protected override DbParameter CreateDbParameter() => CreateParameter();

        public override void Cancel() { }
        public override void Prepare() => RequireOpenConnection();
        public override int ExecuteNonQuery() { RequireOpenConnection(); return 0; }
        public override object ExecuteScalar() { RequireOpenConnection(); return null; }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { RequireOpenConnection(); return null; }

        private void RequireOpenConnection()
        {
            if (DbConnection == null || DbConnection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command requires an open connection.");
        }
    }

    public sealed class HanaParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; } = string.Empty;
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = string.Empty;
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.String;
    }

    public sealed class HanaParameterCollection : DbParameterCollection
    {
        private readonly List<HanaParameter> _items = new List<HanaParameter>();

        public override int Count => _items.Count;
        public override object SyncRoot => ((ICollection)_items).SyncRoot;

        public override int Add(object value) { _items.Add((HanaParameter)value); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => _items.Clear();
        public override bool Contains(object value) => _items.Contains(value as HanaParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => _items.GetEnumerator();
        public override int IndexOf(object value) => _items.IndexOf(value as HanaParameter);
        public override int IndexOf(string parameterName) => _items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => _items.Insert(index, (HanaParameter)value);
        public override void Remove(object value) => _items.Remove(value as HanaParameter);
        public override void RemoveAt(int index) => _items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => _items[index];
        protected override DbParameter GetParameter(string parameterName) => _items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => _items[index] = (HanaParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => _items[IndexOf(parameterName)] = (HanaParameter)value;
    }
}
