using System.IO;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;
using MessagePack;

namespace Belrovan.Data.Abstraction.Impl
{
    /// <summary>
    /// Writes a table without its columns' value mappings, which the reader rebuilds from the
    /// look-ups and values.
    /// </summary>
    internal class CotSerializerImpl
    {
        public byte[] Serialize(ColumnOrientedTable cot) => MessagePackSerializer.Serialize(WithoutMappings(cot));

        public void Serialize(Stream outputStream, ColumnOrientedTable cot) => MessagePackSerializer.Serialize(outputStream, WithoutMappings(cot));

        private static ColumnOrientedTable WithoutMappings(ColumnOrientedTable cot)
        {
            return new ColumnOrientedTable
            {
                RowCount = cot.RowCount,
                Columns = cot.Columns.ToDictionary(c => c.Key, c => new DataColumn
                {
                    Name = c.Value.Name,
                    DisplayName = c.Value.DisplayName,
                    ClrTypeName = c.Value.ClrTypeName,
                    DateTimeType = c.Value.DateTimeType,
                    Category = c.Value.Category,
                    LookUps = c.Value.LookUps,
                    Values = c.Value.Values
                })
            };
        }
    }
}
