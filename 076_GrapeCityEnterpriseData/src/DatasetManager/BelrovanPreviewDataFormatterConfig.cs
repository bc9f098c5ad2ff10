/*
 * Converts raw column values into preview-friendly values and column types, and applies that
 * conversion to a whole result set. A static table pairs each supported raw type with a wrapped
 * formatter and the type it produces. GetDataFormatter and ConvertType both look up one dictionary
 * built from that table, and fall back to a "[ Raw Data ]" formatter and the string type for null
 * or unlisted types. FormatData asks a config for one formatter and one converted type per column,
 * then builds a new table whose rows are formatted lazily as they are enumerated.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Numerics;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public class BelrovanPreviewDataFormatterConfig : IFormatterConfig
    {
        #region Helper Classes

        /// <summary>
        /// Pairs a raw type with the type its formatted value has and an untyped formatter;
        /// instances come only from Create, because the constructor is private.
        /// </summary>
        private class FormatterEntry
        {
            public Type RawType { get; private set; }
            public Type ConvertedType { get; private set; }
            public Func<object, object> DataFormatter { get; private set; }
            /// <summary>
            /// Wraps a typed formatter so it can be called on boxed cells. Null and DBNull both
            /// become DBNull.Value without calling the formatter. Any other value is cast to TRaw,
            /// so a boxed value of a different type, such as an int given to the long entry, throws
            /// InvalidCastException.
            /// </summary>
            public static FormatterEntry Create<TRaw, TConverted>(Func<TRaw, TConverted> dataFormatter)
            {
                Func<object, object> dataConvertFunc = delegate(object o)
                {
                    if (o == null || DBNull.Value == o) { return DBNull.Value; }
                    return dataFormatter((TRaw) o);
                };

                return new FormatterEntry(typeof(TRaw), typeof(TConverted), dataConvertFunc);
            }

            private FormatterEntry(Type rawType, Type convertedType, Func<object, object> dataFormatter)
            {
                this.RawType = rawType;
                this.ConvertedType = convertedType;
                this.DataFormatter = dataFormatter;
            }
        }
        #endregion

        static BelrovanPreviewDataFormatterConfig()
        {
            // Fallback for unlisted types and null type arguments; it ignores the value and turns
            // any non-null cell into the "[ Raw Data ]" text.
            _objectFormatterEntry = FormatterEntry.Create<object, string>(o => "[ Raw Data ]");


            // Some entries keep the value and its type unchanged, so numbers and dates stay
            // native, while others turn the value into text. Every RawType appears exactly once,
            // which ToDictionary below requires, since a duplicate key would throw.
            _formatters = new List<FormatterEntry>()
            {
                // strings
                FormatterEntry.Create<string, string>(s => s),
                FormatterEntry.Create<bool, string>(b => b.ToString()),
                FormatterEntry.Create<sbyte, string>(sb => sb.ToString()),
                FormatterEntry.Create<byte, string>(bt => bt.ToString()),
                FormatterEntry.Create<char, string>(ch => ch.ToString()),

                // numerals / DateTime / Guid
                FormatterEntry.Create<short, short>(sh => sh),
                FormatterEntry.Create<ushort, ushort>(us => us),
                FormatterEntry.Create<int, int>(i => i),
                FormatterEntry.Create<uint, uint>(ui => ui),
                FormatterEntry.Create<long, long>(lng => lng),
                FormatterEntry.Create<ulong, ulong>(ul => ul),
                FormatterEntry.Create<decimal, decimal>(d => d),
                FormatterEntry.Create<float, float>(f => f),
                FormatterEntry.Create<double, double>(dbl => dbl),
                FormatterEntry.Create<DateTime, DateTime>(dt => dt),
                FormatterEntry.Create<TimeSpan, string>(ts => ts.ToString()),
                FormatterEntry.Create<DateTimeOffset, DateTimeOffset>(dto => dto),
                FormatterEntry.Create<Guid, string>(guid => guid.ToString()),

                // binary
                FormatterEntry.Create<byte[], string>(o => "[ Binary Data ]"),
                FormatterEntry.Create<string[], string>(o => "[ Raw Data ]"),

                // extensions
                FormatterEntry.Create<char[], string>(cha => new string(cha)),
                FormatterEntry.Create<BigInteger, string>(bi => bi.ToString()),
                FormatterEntry.Create<PhysicalAddress, PhysicalAddress>(address => address),

                // object
                FormatterEntry.Create<object, object>(o =>
                {
                    // The entry for declared type object dispatches on the runtime type, so a
                    // boxed int in an object column still goes through the int entry, and a type
                    // missing from the list gets the raw-data text.
                    Type rawType = o.GetType();
                    // _formatters is read only when a cell is formatted, after the list has been
                    // assigned, so referring to it inside its own initializer works.
                    FormatterEntry entry = _formatters.Find(entry => entry.RawType == rawType);

                    if (entry != null) {
                        return entry.DataFormatter(o);
                    }

                    return _objectFormatterEntry.DataFormatter(o);
                })
            };

            // Lookups match the exact declared type; a base or interface type finds no entry and
            // falls to the defaults.
            _formatterDict = _formatters.ToDictionary(entry => entry.RawType);
        }


        public Func<object, object> GetDataFormatter(Type rawDataType)
        {
            if (rawDataType != null && _formatterDict.TryGetValue(rawDataType, out FormatterEntry entry)) {
                return entry.DataFormatter;
            }

            return _objectFormatterEntry.DataFormatter;
        }

        /// <summary>
        /// Gives the type that GetDataFormatter's output has for the same input: the entry's
        /// converted type, or string for null and unlisted types. For example, Guid becomes string
        /// while int stays int.
        /// </summary>
        public Type ConvertType(Type rawDataType)
        {
            if (rawDataType != null && _formatterDict.TryGetValue(rawDataType, out FormatterEntry entry)) {
                return entry.ConvertedType;
            }

            return _defaultConvertedType;
        }


        #region Static Reference Tables

        private static readonly FormatterEntry _objectFormatterEntry;
        /// <summary>
        /// Static field initializers run before the static constructor body, so this is set before
        /// any lookup can return it.
        /// </summary>
        private static Type _defaultConvertedType = typeof(string);
        private static List<FormatterEntry> _formatters;
        private static Dictionary<Type, FormatterEntry> _formatterDict;
        #endregion
    }

    public static class IResultProviderExtension
    {
        
        /// <summary>
        /// Builds a new result provider and leaves the source as it is; column types and cells both
        /// pass through formatterConfig, with formatter i applied to cell i of each row.
        /// </summary>
        public static IResultProvider FormatData(this IResultProvider resultProvider, IFormatterConfig formatterConfig)
        {
            SourceTable originalTableData = resultProvider.ToSourceTable();
            SourceTable resultTable = new SourceTable() {
                TableName = originalTableData.TableName
            };
            // A table with no columns also gets an empty row sequence, whatever rows the source
            // held.
            if (!originalTableData.Columns.Any()) {
                resultTable.Columns = Enumerable.Empty<ValueTuple<string, Type>>();
                resultTable.Rows = Enumerable.Empty<object[]>();
            }
            else {
                ValueTuple<string, Type>[] newColumns =
                    originalTableData.Columns.Select(colTup => (colTup.Item1, formatterConfig.ConvertType(colTup.Item2))).ToArray();

                // One formatter per column, in column order, so the positions line up with
                // newColumns and with each row array.
                List<Func<object, object>> formatFuncs = originalTableData.Columns.Select(colTup => formatterConfig.GetDataFormatter(colTup.Item2)).ToList();

                // Getters and formatters are merged in respect of column indeices
                List<Func<object[], object>> cellFuncs = formatFuncs.Select((cellFunc, colIndex) => new Func<object[], object>(row => cellFunc(row[colIndex]))).ToList();

                // To avoid ValueTuple being boxed as Generic Type, we need custom code
                Func<object[], object[]> cellFuncToArraySelector = TupleArrayUtility.MakeFuncsToArraySelector(cellFuncs);

                // Select is deferred, so no cell is formatted here. Formatting runs each time the
                // returned rows are enumerated, and any exception from a formatter surfaces then
                // rather than inside FormatData.
                IEnumerable<object[]> newRows = originalTableData.Rows.Select(cellFuncToArraySelector);
                resultTable = new SourceTable {
                    TableName = originalTableData.TableName,
                    Columns = newColumns,
                    Rows = newRows,
                };
            }

            return resultTable.ToTableContext();
        }
    }
}
