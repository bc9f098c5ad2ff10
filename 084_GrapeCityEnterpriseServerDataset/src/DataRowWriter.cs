/*
 * Streams tabular data as CSV through CsvHelper. WriteAsync looks up an Encoder for each column's
 * .NET type in DataTypeMappings. It then writes a record of type names, a record of column names,
 * and one record per data row, passing each cell through its column's converter. Columns whose
 * type has no mapping are left out of all three parts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DataRowWriter : IDisposable
    {
        CsvWriter _writer;

        public DataRowWriter(Stream stream, Encoding encoding)
        {
            if (!stream.CanWrite)
            {
                throw new InvalidOperationException("Stream is not writable.");
            }

            // LeaveOpen stops CsvWriter from disposing the StreamWriter it wraps, so Dispose
            // leaves the caller's stream open.
            _writer = new CsvWriter(new StreamWriter(stream, encoding), new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                LeaveOpen = true,
                Encoding = encoding,
            });
        }

        public void Dispose()
        {
            _writer?.Dispose();
        }

        /// <summary>
        /// A row's cells must follow the order of columns, since each cell is matched to its
        /// encoder by position. For example, columns (Id,int),(Data,byte[]),(At,DateTime) give the
        /// header records "int,datetime" and "Id,At", and a row (7, bytes, d) writes only 7 and d
        /// formatted as text.
        /// </summary>
        public async Task WriteAsync(List<(string, Type)> columns, IEnumerable<IEnumerable<object>> dataRows)
        {
            var encoders = new Encoder[columns.Count];
            var colIndex = 0;
            foreach (var (columnName, type) in columns)
            {
                encoders[colIndex] = DataTypeMappings.FindMapping(type);
                // WriteHeader
                if (encoders[colIndex] != null)
                {
                    _writer.WriteField(encoders[colIndex].DbType);
                }
                // The index advances even for skipped columns, so later encoders stay aligned with
                // their cells.
                colIndex += 1;
            }
            _writer.NextRecord();

            colIndex = 0;
            foreach (var (columnName, type) in columns)
            {
                if (encoders[colIndex] != null)
                {
                    _writer.WriteField(columnName);
                }
                colIndex += 1;
            }
            _writer.NextRecord();
            // Flushing here pushes both header records to the stream before the row sequence is
            // enumerated.
            await _writer.FlushAsync();

            foreach (var row in dataRows)
            {
                colIndex = 0;
                foreach (var cell in row)
                {
                    if (encoders[colIndex] != null)
                    {
                        _writer.WriteField(encoders[colIndex].Convertor.Invoke(cell));
                    }
                    
                    colIndex += 1;
                }
                _writer.NextRecord();
            }
            await _writer.FlushAsync();
        }
    }

    static class DataTypeMappings
    {
        static object _null = System.DBNull.Value;
        static readonly Dictionary<Type, Encoder> _mappings;
        static readonly Func<object, object> _commonConvertor = (origin) => origin;
        /// <summary>
        /// DBNull passes through unchanged. Other values are written with F specifiers, so trailing
        /// zero fractional digits are dropped, along with the dot when the fraction is zero. K
        /// appends Z, an offset or nothing, according to DateTime.Kind.
        /// </summary>
        static readonly Func<object, object> _datetimeConvertor = (origin) => origin == _null ? _null : ((DateTime)origin).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFFK");
        static DataTypeMappings()
        {
            var list = new List<Encoder>()
            {
                new Encoder { SourceType = typeof(bool), DbType = "bool", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(int), DbType = "int", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(long), DbType = "long", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(float), DbType = "real", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(double), DbType = "double", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(decimal), DbType = "double", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(string), DbType = "text", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(Guid), DbType = "text", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(Uri), DbType = "text", Convertor = _commonConvertor },
                new Encoder { SourceType = typeof(DateTime), DbType = "datetime", Convertor = _datetimeConvertor },
            };
            // Keys are exact types, so lookups do not match subclasses or Nullable<T>. Note that
            // decimal is labelled double.
            _mappings = list.ToDictionary(m => m.SourceType);
        }

        public static Encoder FindMapping(Type sourceType)
        {
            if (_mappings.TryGetValue(sourceType, out var mapping))
                return mapping;
            else
                return null;
        }
    }

    class Encoder
    {
        public Type SourceType { get; set; }

        public string DbType { get; set; }

        public Func<object, object> Convertor { get; set; }
    }
}
