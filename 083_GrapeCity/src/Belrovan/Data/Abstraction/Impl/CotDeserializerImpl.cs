using System.IO;
using GrapeCity.Enterprise.Data.Abstraction;
using MessagePack;

namespace Belrovan.Data.Abstraction.Impl
{
    /// <summary>
    /// Reads a table written by CotSerializerImpl and rebuilds each column's value mapping.
    /// </summary>
    internal class CotDeserializerImpl
    {
        public ColumnOrientedTable Deserialize(byte[] bytes) => RebuildMappings(MessagePackSerializer.Deserialize<ColumnOrientedTable>(bytes));

        public ColumnOrientedTable Deserialize(Stream stream) => RebuildMappings(MessagePackSerializer.Deserialize<ColumnOrientedTable>(stream));

        private static ColumnOrientedTable RebuildMappings(ColumnOrientedTable cot)
        {
            foreach (var column in cot.Columns.Values)
            {
                column.CalculateMappin();
            }

            return cot;
        }
    }
}
