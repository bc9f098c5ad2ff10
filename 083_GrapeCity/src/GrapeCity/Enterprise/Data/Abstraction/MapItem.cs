/*
 * Mapping entry for one distinct column value: its null flag, its position in LookUps, and the
 * rows that hold it.
 */
using MessagePack;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.Abstraction
{
    [MessagePackObject]
    public class MapItem
    {
        [Key(0)]
        public virtual bool IsNull { get; set; }
        [Key(1)]
        public virtual int Index { get; set; }
        [Key(2)]
        public virtual List<int> EntryIndices { get; set; } = new List<int>();
    }
}
