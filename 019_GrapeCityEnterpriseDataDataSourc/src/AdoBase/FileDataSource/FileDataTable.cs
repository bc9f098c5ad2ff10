using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.DataType;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource
{
    /// <summary>
    /// One table read from a file source: typed columns and rows. A table may be loaded only
    /// partly while its column types are inferred; Finished tells whether all rows are in.
    /// </summary>
    public class FileDataTable
    {
        public FileDataTable()
        {
        }

        /// <summary>
        /// Infers each column's type from the given rows (null, DBNull and empty text are left out
        /// of the inference), then converts the values to those types.
        /// </summary>
        /// <param name="typeInfer">Type of one value; the runtime type when null.</param>
        /// <param name="converterFactory">Value converters; <see cref="ColumnConverterFactory.Default"/> when null.</param>
        public FileDataTable(string tableName, string[] columnNames, IEnumerable<IEnumerable<object>> rows,
            bool useDBNullAsDefaultValue, Func<object, Type> typeInfer = null, ColumnConverterFactory converterFactory = null)
        {
            TableName = tableName;
            UseDBNullAsDefaultValue = useDBNullAsDefaultValue;
            ConverterFactory = converterFactory ?? ColumnConverterFactory.Default;
            typeInfer = typeInfer ?? (o => o.GetType());

            var rawRows = rows.Select(r => PadRow(r, columnNames.Length)).ToList();
            var types = new Type[columnNames.Length];
            foreach (var row in rawRows)
            {
                for (var i = 0; i < columnNames.Length; i++)
                {
                    if (IsEmpty(row[i]))
                    {
                        continue;
                    }

                    var type = typeInfer(row[i]);
                    types[i] = types[i] == null ? type : DataTypeInfer.Refine(types[i], type);
                }
            }

            // A column with no value at all is text.
            Columns = columnNames.Select((c, i) => (c, types[i] ?? typeof(string))).ToArray();
            Rows = new List<object[]>();
            AppendRowsWithoutTypeInference(rawRows);
        }

        public string TableName { get; set; }

        public (string, Type)[] Columns { get; set; }

        public List<object[]> Rows { get; set; }

        /// <summary>
        /// False while only the rows read for type inference are loaded.
        /// </summary>
        public bool Finished { get; set; }

        /// <summary>
        /// Missing values are stored as DBNull instead of null.
        /// </summary>
        public bool UseDBNullAsDefaultValue { get; set; }

        /// <summary>
        /// Converts appended values to the column types; null keeps values as they are.
        /// </summary>
        public ColumnConverterFactory ConverterFactory { get; set; }

        /// <summary>
        /// Adds rows whose column types are already known, converting each value to its column's type.
        /// </summary>
        public void AppendRowsWithoutTypeInference(IEnumerable<IEnumerable<object>> rows)
        {
            if (Rows == null)
            {
                Rows = new List<object[]>();
            }

            var converters = Columns.Select(c => ConverterFactory?.GetConverter(c.Item2)).ToArray();
            foreach (var source in rows)
            {
                var row = PadRow(source, Columns.Length);
                for (var i = 0; i < row.Length; i++)
                {
                    if (IsEmpty(row[i]) && !(row[i] is string && Columns[i].Item2 == typeof(string)))
                    {
                        row[i] = UseDBNullAsDefaultValue ? DBNull.Value : null;
                    }
                    else if (converters[i] != null)
                    {
                        row[i] = converters[i](row[i]);
                    }
                }

                Rows.Add(row);
            }
        }

        /// <summary>
        /// The same columns and rows as a table for the in-memory SQL executor.
        /// </summary>
        public SourceTable GetEquivalentSourceTable()
        {
            return new SourceTable(false)
            {
                TableName = TableName,
                Columns = Columns,
                Rows = Rows
            };
        }

        private static bool IsEmpty(object value) => value == null || value == DBNull.Value || value is string s && s.Length == 0;

        private static object[] PadRow(IEnumerable<object> row, int length)
        {
            var result = new object[length];
            var i = 0;
            foreach (var value in row)
            {
                if (i >= length)
                {
                    break;
                }
                result[i++] = value;
            }
            return result;
        }

        /// <summary>
        /// Value converters by target type; types without an own converter use a general one.
        /// </summary>
        public class ColumnConverterFactory
        {
            private readonly Dictionary<Type, Func<object, object>> _converters = new Dictionary<Type, Func<object, object>>();

            public static ColumnConverterFactory Default { get; } = new ColumnConverterFactory();

            public ColumnConverterFactory AddConverter<T>(Func<object, object> converter)
            {
                _converters[typeof(T)] = converter;
                return this;
            }

            public Func<object, object> GetConverter(Type type)
            {
                if (_converters.TryGetValue(type, out var converter))
                {
                    return converter;
                }

                var target = Nullable.GetUnderlyingType(type) ?? type;
                return value =>
                {
                    if (value == null || value == DBNull.Value || target.IsInstanceOfType(value))
                    {
                        return value;
                    }
                    if (target == typeof(string))
                    {
                        return Convert.ToString(value, CultureInfo.CurrentCulture);
                    }
                    if (target == typeof(TimeSpan))
                    {
                        return TimeSpan.Parse(value.ToString(), CultureInfo.CurrentCulture);
                    }
                    if (target == typeof(DateTimeOffset))
                    {
                        return DateTimeOffset.Parse(value.ToString(), CultureInfo.CurrentCulture);
                    }
                    if (target == typeof(Guid))
                    {
                        return Guid.Parse(value.ToString());
                    }
                    return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
                };
            }
        }
    }
}
