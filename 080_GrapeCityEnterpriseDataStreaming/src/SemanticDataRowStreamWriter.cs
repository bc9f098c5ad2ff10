using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Data.Streaming
{
    /// <summary>
    /// Writes rows whose columns also carry an aggregate kind. The stream starts with an aggregate
    /// section (column count, then each column's name and aggregate name), followed by the plain
    /// row stream of <see cref="DataRowStreamWriter"/>.
    /// </summary>
    public class SemanticDataRowStreamWriter : DataRowStreamWriter
    {
        private readonly Stream _stream;
        private readonly Encoding _encoding;

        public SemanticDataRowStreamWriter(Stream stream, Encoding encoding) : base(stream, encoding)
        {
            _stream = stream;
            _encoding = encoding;
        }

        public async Task WriteAsync<TName, TType, TAggregate>(IReadOnlyList<(TName, TType, TAggregate)> columns, IEnumerable<IEnumerable<object>> dataRows)
        {
            using (var writer = new BinaryWriter(_stream, _encoding, true))
            {
                writer.Write(columns.Count);
                foreach (var col in columns)
                {
                    writer.Write(Convert.ToString(col.Item1));
                    writer.Write(Convert.ToString(col.Item3));
                }
                writer.Flush();
            }
            await WriteAsync<TName, TType>(columns.Select(c => (c.Item1, c.Item2)).ToList(), dataRows);
        }
    }
}
