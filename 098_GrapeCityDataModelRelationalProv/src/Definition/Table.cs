using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Serialization;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    /// <summary>
    /// A table of the data source view, kept as a DataTable of the view's DataSet.
    /// </summary>
    public class Table : Item
    {
        private const string DbTableNameProperty = "DbTableName";
        private const string DbSchemaNameProperty = "DbSchemaName";
        private const string FriendlyNameProperty = "FriendlyName";
        private const string DescriptionProperty = "Description";
        private const string TableTypeProperty = "TableType";

        private readonly DataTable _dataTable;
        private readonly ColumnCollection _columns;
        private readonly ConstraintCollection _constraints;

        public Table(DataTable dataTable)
        {
            _dataTable = dataTable ?? throw new ArgumentNullException(nameof(dataTable));
            _columns = new ColumnCollection(this, dataTable.Columns);
            _constraints = new ConstraintCollection(this, dataTable.Constraints);
        }

        public Table(string name) : this(new DataTable(name))
        {
        }

        /// <summary>
        /// Wraps a DataTable read back from a view schema as the kind of table it was saved as.
        /// </summary>
        internal static Table Create(DataTable dataTable)
        {
            switch (GetEnumOrDefault<TableType>(dataTable.ExtendedProperties, TableTypeProperty))
            {
                case TableType.Query:
                    return new LogicalTable(dataTable);
                case TableType.StoredProcedure:
                    return new StoredProcedureTable(dataTable);
                case TableType.Function:
                    return new FunctionTable(dataTable);
                default:
                    return new Table(dataTable);
            }
        }

        internal DataTable DataTable => _dataTable;

        public RelationalDataSourceView DataSourceView { get; internal set; }

        public ColumnCollection Columns => _columns;

        public ConstraintCollection Constraints => _constraints;

        public IList<UniqueConstraint> UniqueConstraints => _constraints.OfType<UniqueConstraint>().ToList();

        public UniqueConstraint PrimaryKey => UniqueConstraints.FirstOrDefault(c => c.IsPrimaryKey);

        public IList<ForeignKeyConstraint> ForeignKeyConstraints => _constraints.OfType<ForeignKeyConstraint>().ToList();

        /// <summary>
        /// The table's name in the view (its element name), by which the view's tables are found.
        /// </summary>
        public string Name => ElementName;

        public string ElementName
        {
            get { return _dataTable.TableName; }
            set { _dataTable.TableName = value; }
        }

        public string DbTableName
        {
            get
            {
                string m = GetStringOrDefault(DbTableNameProperty);
                return m.Length > 0 ? m : _dataTable.TableName;
            }
            set { SetStringIfNotDefault(DbTableNameProperty, value != _dataTable.TableName ? value : string.Empty); }
        }

        public string DbSchemaName
        {
            get { return GetStringOrDefault(DbSchemaNameProperty); }
            set { SetStringIfNotDefault(DbSchemaNameProperty, value); }
        }

        public string FriendlyName
        {
            get
            {
                string m = GetStringOrDefault(FriendlyNameProperty);
                return m.Length > 0 ? m : _dataTable.TableName;
            }
            set { SetStringIfNotDefault(FriendlyNameProperty, value != _dataTable.TableName ? value : string.Empty); }
        }

        public string Description
        {
            get { return GetStringOrDefault(DescriptionProperty); }
            set { SetStringIfNotDefault(DescriptionProperty, value); }
        }

        public virtual TableType Type
        {
            get { return GetEnumOrDefault<TableType>(TableTypeProperty); }
            set { SetEnumIfNotDefault(TableTypeProperty, value); }
        }

        public DbTableName FullTableName => new DbTableName(DbSchemaName, DbTableName);

        /// <summary>
        /// The name the model binds to: schema and table name joined by '_' with escaping.
        /// </summary>
        public string BindingName => new[] { DbSchemaName ?? string.Empty, DbTableName }.JoinEscaped('_');

        public UniqueConstraint FindUniqueConstraint(ReadOnlyColumnCollection columns)
        {
            return UniqueConstraints.FirstOrDefault(c => c.Columns.SequenceEqual(columns));
        }

        protected override PropertyCollection Properties => _dataTable.ExtendedProperties;

        public override string ToString()
        {
            return string.IsNullOrEmpty(DbSchemaName)
                ? string.Format("[{0}]", DbTableName)
                : string.Format("[{0}].[{1}]", DbSchemaName, DbTableName);
        }
    }

    /// <summary>
    /// A table defined by a query of its own.
    /// </summary>
    public class LogicalTable : Table
    {
        private const string QueryTextProperty = "QueryText";

        public LogicalTable(DataTable dataTable) : base(dataTable)
        {
            Type = TableType.Query;
        }

        public LogicalTable(string name) : this(new DataTable(name))
        {
        }

        public string QueryText
        {
            get { return GetStringOrDefault(QueryTextProperty); }
            set { SetStringIfNotDefault(QueryTextProperty, value); }
        }
    }

    /// <summary>
    /// A table whose rows come from a routine taking parameters.
    /// </summary>
    public abstract class FunctionalTable : Table
    {
        private const string ParametersProperty = "Parameters";
        private readonly Collection<FunctionParameter> _parameters = new Collection<FunctionParameter>();

        protected FunctionalTable(DataTable dataTable, TableType type) : base(dataTable)
        {
            Type = type;
            // The parameters are kept as "name\ttype\tnative type" lines beside the table.
            foreach (var line in GetStringOrDefault(ParametersProperty).Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = line.Split('\t');
                _parameters.Add(new FunctionParameter(parts[0], System.Type.GetType(parts[1]), parts.Length > 2 ? parts[2] : null));
            }
        }

        public Collection<FunctionParameter> Parameters => _parameters;

        internal void StoreParameters()
        {
            SetStringIfNotDefault(ParametersProperty, string.Join("\n", _parameters.Select(p => p.Name + "\t" + p.DataType?.FullName + "\t" + p.NativeType)));
        }
    }

    public class StoredProcedureTable : FunctionalTable
    {
        public StoredProcedureTable(DataTable dataTable) : base(dataTable, TableType.StoredProcedure)
        {
        }

        public StoredProcedureTable(string name) : this(new DataTable(name))
        {
        }
    }

    public class FunctionTable : FunctionalTable
    {
        public FunctionTable(DataTable dataTable) : base(dataTable, TableType.Function)
        {
        }

        public FunctionTable(string name) : this(new DataTable(name))
        {
        }
    }

    public sealed class FunctionParameter
    {
        public FunctionParameter(string name, Type dataType, string nativeType)
        {
            Name = name;
            DataType = dataType;
            NativeType = nativeType;
        }

        public string Name { get; }

        public Type DataType { get; }

        public string NativeType { get; }
    }

    /// <summary>
    /// The tables of a view, kept in step with the tables of its DataSet.
    /// </summary>
    public sealed class TableCollection : Collection<Table>
    {
        private readonly RelationalDataSourceView _dataSourceView;
        private readonly DataTableCollection _dataTables;

        internal TableCollection(RelationalDataSourceView dataSourceView, DataTableCollection dataTables)
        {
            _dataSourceView = dataSourceView;
            _dataTables = dataTables;
            foreach (DataTable dataTable in dataTables)
            {
                var table = Table.Create(dataTable);
                Items.Add(table);
                table.DataSourceView = dataSourceView;
            }
        }

        protected override void ClearItems()
        {
            foreach (var table in Items)
                table.DataSourceView = null;
            _dataSourceView.DataSet.Relations.Clear();
            foreach (DataTable dataTable in _dataTables)
                dataTable.Constraints.Clear();
            _dataTables.Clear();
            base.ClearItems();
        }

        protected override void InsertItem(int index, Table item)
        {
            (item as FunctionalTable)?.StoreParameters();
            _dataTables.Add(item.DataTable);
            base.InsertItem(index, item);
            item.DataSourceView = _dataSourceView;
        }

        protected override void RemoveItem(int index)
        {
            var table = Items[index];
            table.DataSourceView = null;
            _dataTables.Remove(table.DataTable);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, Table item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        internal Table Find(DataTable dataTable)
        {
            return Items.FirstOrDefault(t => ReferenceEquals(t.DataTable, dataTable));
        }

        /// <summary>
        /// Finds a table by its element name or by the binding name made of its schema and name.
        /// </summary>
        public Table Find(string name)
        {
            return Items.FirstOrDefault(t => t.ElementName == name || t.BindingName == name);
        }

        public Table Find(string tableName, string schemaName)
        {
            return Items.FirstOrDefault(t => t.DbTableName == tableName && (t.DbSchemaName ?? string.Empty) == (schemaName ?? string.Empty));
        }
    }

    /// <summary>
    /// A schema-qualified table name, comparable by value.
    /// </summary>
    public sealed class DbTableName : IEquatable<DbTableName>
    {
        public DbTableName(string tableName) : this(string.Empty, tableName)
        {
        }

        public DbTableName(string schemaName, string tableName)
        {
            SchemaName = string.IsNullOrEmpty(schemaName) ? string.Empty : schemaName;
            TableName = tableName;
        }

        public string SchemaName { get; }

        public string TableName { get; }

        /// <summary>
        /// Parses "schema.table" or "table".
        /// </summary>
        public static DbTableName ParseFromTableName(string fullTableName)
        {
            var index = fullTableName.LastIndexOf('.');
            return index < 0
                ? new DbTableName(string.Empty, fullTableName)
                : new DbTableName(fullTableName.Substring(0, index), fullTableName.Substring(index + 1));
        }

        /// <summary>
        /// Parses a table binding name, the schema and name joined with escaping.
        /// </summary>
        public static DbTableName ParseFromBinding(string bindingName)
        {
            var parts = bindingName.SplitEscaped('_').ToArray();
            return parts.Length > 1 ? new DbTableName(parts[0], parts[1]) : new DbTableName(string.Empty, parts[0]);
        }

        public bool Equals(DbTableName other)
        {
            return other != null && string.Equals(SchemaName, other.SchemaName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(TableName, other.TableName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => Equals(obj as DbTableName);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(TableName ?? string.Empty);

        public override string ToString() => string.IsNullOrEmpty(SchemaName) ? TableName : SchemaName + "." + TableName;
    }
}
