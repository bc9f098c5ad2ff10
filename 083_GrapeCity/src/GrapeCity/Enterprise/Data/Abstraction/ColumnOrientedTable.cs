/*
 * MessagePack object holding a row count and string-keyed columns; the Key attributes fix the
 * serialized field order.
 */
using MessagePack;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.Abstraction
{
    [MessagePackObject]
    public class ColumnOrientedTable
    {
        [Key(0)]
        public virtual int RowCount { get; set; }
        [Key(1)]
        public virtual Dictionary<string, DataColumn> Columns { get; set; } = new Dictionary<string, DataColumn>();
    }
}
