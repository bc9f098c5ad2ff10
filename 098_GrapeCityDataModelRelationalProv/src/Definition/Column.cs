/*
 * Wraps a System.Data.DataColumn as a model column. Simple facts (name, data type, nullability,
 * read-only, auto-increment, string length) live on the DataColumn itself. All other metadata
 * lives in its ExtendedProperties, which the Properties override hands to the base helpers. Create
 * reads the stored ColumnType to choose between a plain Column and a LogicalColumn, so a
 * DataColumn must carry a valid column type before it is wrapped. The database and friendly names
 * are stored only when they differ from ColumnName, and otherwise fall back to it.
 */
using System;
using System.Data;
using System.Globalization;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    /// <summary>
    /// Represents a column of a Table or LogicalTable.
    /// </summary>
    public class Column : Item
    {
        /// <summary>
        /// Back-reference to the owning table. It is null until a ColumnCollection inserts this
        /// column, and the collection resets it to null on removal, replacement or clear.
        /// </summary>
        private Table _table;
        private readonly DataColumn _dataColumn;
        private const string DbColumnNameProperty = "DbColumnName";
        private const string FriendlyNameProperty = "FriendlyName";
        private const string DateTimeModeProperty = "DateTimeMode";
        private const string ColumnTypeProperty = "ColumnType";
        private const string ColumnSizeProperty = "ColumnSize";
        private const string DescriptionProperty = "Description";
        private const string IsBLOBProperty = "IsBLOB";
        private const string ProviderTypeCodeProperty = "ProviderTypeCode";
        private const string NumericPrecisionProperty = "NumericPrecision";
        private const string NumericScaleProperty = "NumericScale";

        internal Column(DataColumn dataColumn) => _dataColumn = dataColumn;

        /// <summary>
        /// A DataColumn built from just a name has string as its data type, so Size on such a
        /// column reads and writes MaxLength until Type is changed.
        /// </summary>
        internal Column(string columnName) : this(new DataColumn(columnName)) { }

        /// <summary>
        /// Dispatches on the ColumnType saved in the DataColumn's extended properties. It uses the
        /// static reader because no wrapper instance exists yet to supply Properties.
        /// </summary>
        internal static Column Create(DataColumn dataColumn)
        {
            ColumnType type = GetEnumOrDefault<ColumnType>(dataColumn.ExtendedProperties, ColumnTypeProperty);

            Column column;
            // Only Column and Expression are accepted; any other stored value ends in the
            // exception below.
            switch (type)
            {
                case ColumnType.Column:
                    column = new Column(dataColumn);
                    break;
                case ColumnType.Expression:
                    column = new LogicalColumn(dataColumn);
                    break;
                default:
                    throw new InvalidOperationException(string.Format(
                        "Invalid ColumnType value: '{0}'",
                        GetEnumOrDefault<TableType>(dataColumn.ExtendedProperties, ColumnTypeProperty)));
            }
            return column;
        }

        public Table Table
        {
            get { return _table; }
            internal set { _table = value; }
        }

        internal DataColumn DataColumn => _dataColumn;

        /// <summary>
        /// Category: Table
        /// </summary>
        public string ElementName
        {
            get { return _dataColumn.ColumnName; }
            set { _dataColumn.ColumnName = value; }
        }

        public string DbColumnName
        {
            get 
            {
                string m = GetStringOrDefault(DbColumnNameProperty);
                // An empty stored value means no distinct name was saved, so the getter reports
                // ColumnName; e.g. ColumnName "Id" with nothing stored gives "Id".
                return m.Length > 0 ? m : _dataColumn.ColumnName; 
            }
            set 
            {
                // Assigning the same text as ColumnName stores an empty string instead, so the
                // name keeps following ColumnName if the column is renamed later.
                SetStringIfNotDefault(DbColumnNameProperty, (value != _dataColumn.ColumnName) ? value : string.Empty);
            }
        }

        public string FriendlyName
        {
            get 
            {
                string m = GetStringOrDefault(FriendlyNameProperty);
                return m.Length > 0 ? m : _dataColumn.ColumnName;
            }
            set 
            {
                // Same rule as DbColumnName: a value equal to ColumnName is stored as empty and
                // read back through the fallback.
                SetStringIfNotDefault(FriendlyNameProperty, (value != _dataColumn.ColumnName) ? value : string.Empty);
            }
        }

        /// <summary>
        /// Category: Design
        /// </summary>
        public ColumnType ColumnType
        {
            get { return GetEnumOrDefault<ColumnType>(ColumnTypeProperty); }
            set { SetEnumIfNotDefault<ColumnType>(ColumnTypeProperty, value); }
        }

        /// <summary>
        /// Category: Table
        /// </summary>
        public Type Type
        {
            get { return _dataColumn.DataType; }
            set { _dataColumn.DataType = value; }
        }

        /// <summary>
        /// Category: Constraint
        /// </summary>
        public bool IsNullable
        {
            get { return _dataColumn.AllowDBNull; }
            set { _dataColumn.AllowDBNull = value; }
        }

        /// <summary>
        /// Category: Constraint
        /// </summary>
        public bool IsReadOnly
        {
            get { return _dataColumn.ReadOnly; }
            set { _dataColumn.ReadOnly = value; }
        }
        
        /// <summary>
        /// Category: Constraint
        /// </summary>
        public bool AutoIncrement
        {
            get { return _dataColumn.AutoIncrement; }
            set { _dataColumn.AutoIncrement = value; }
        }

        /// <summary>
        /// Category: Design
        /// </summary>
        public int Size
        {
            get
            {
                // String columns keep their length in DataColumn.MaxLength. Other types use the
                // ColumnSize extended property, stored as invariant-culture text.
                if (Type.GetTypeCode(_dataColumn.DataType) == TypeCode.String)
                {
                    return _dataColumn.MaxLength;
                }

                int result;
                if (int.TryParse(GetStringOrDefault(ColumnSizeProperty), out result))
                {
                    return result;
                }
                // -1 means no size: either nothing is stored or the stored text does not parse as
                // an int.
                return -1;
            }
            set
            {
                if (Type.GetTypeCode(_dataColumn.DataType) == TypeCode.String)
                {
                    _dataColumn.MaxLength = value;
                }
                else if (value != -1)
                {
                    SetString(ColumnSizeProperty, value.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    // -1 on a non-string column deletes the stored size, so the getter's -1
                    // fallback comes back rather than a stored "-1".
                    Properties.Remove(ColumnSizeProperty);
                }
            }
        }

        public DateTimeMode DateTimeMode
        {
            get { return GetEnumOrDefault<DateTimeMode>(DateTimeModeProperty); }
            set { SetEnumIfNotDefault<DateTimeMode>(DateTimeModeProperty, value); }
        }

        /// <summary>
        /// Category: Design
        /// </summary>
        public string Description
        {
            get { return GetStringOrDefault(DescriptionProperty); }
            set { SetStringIfNotDefault(DescriptionProperty, value); }
        }

        public bool IsBlob 
        {
            get { return GetBooleanOrDefault(IsBLOBProperty); }
            set { SetBooleanIfNotDefault(IsBLOBProperty, value); }
        }

        public int NumericPrecision
        {
            // Precision, scale and provider type code read 0 when nothing is stored.
            get { return this.GetIntOrDefault(NumericPrecisionProperty, 0); }
            set { this.SetInt(NumericPrecisionProperty, value); }
        }

        public int NumericScale
        {
            get { return this.GetIntOrDefault(NumericScaleProperty, 0); }
            set { this.SetInt(NumericScaleProperty, value); }
        }

        public int ProviderTypeCode
        {
            get { return this.GetIntOrDefault(ProviderTypeCodeProperty, 0); }
            set { this.SetInt(ProviderTypeCodeProperty, value); }
        }

        /// <inheritdoc />
        protected override PropertyCollection Properties => _dataColumn.ExtendedProperties;

        /// <inheritdoc />
        public override string ToString()
        {
            // Shows the database-side name in brackets, e.g. "[OrderId]", without escaping the
            // text.
            return string.Format("[{0}]", DbColumnName);
        }
    }
}
