using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.Data.Streaming
{
    /// <summary>
    /// Reads the stream of <see cref="SemanticDataRowStreamWriter"/>: the aggregate section first,
    /// then the rows as <see cref="DataRowStreamReader"/> does.
    /// </summary>
    public class SemanticDataRowStreamReader : DataRowStreamReader, IAggregateDataProvider
    {
        private readonly Dictionary<string, AggregateFunction> _aggregates;

        public SemanticDataRowStreamReader(Stream stream, Encoding encoding, bool closeBaseStream = true)
            : this(stream, encoding, closeBaseStream, ReadAggregates(stream, encoding))
        {
        }

        private SemanticDataRowStreamReader(Stream stream, Encoding encoding, bool closeBaseStream, Dictionary<string, AggregateFunction> aggregates)
            : base(stream, encoding, closeBaseStream)
        {
            _aggregates = aggregates;
        }

        private static Dictionary<string, AggregateFunction> ReadAggregates(Stream stream, Encoding encoding)
        {
            var aggregates = new Dictionary<string, AggregateFunction>(StringComparer.OrdinalIgnoreCase);
            using (var reader = new BinaryReader(stream, encoding, true))
            {
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var name = reader.ReadString();
                    aggregates[name] = Enum.Parse<AggregateFunction>(reader.ReadString());
                }
            }
            return aggregates;
        }

        public AggregateFunction GetAggregateFunction(string fieldName)
        {
            return _aggregates.TryGetValue(fieldName, out var function) ? function : AggregateFunction.None;
        }
    }
}
