/*
 * Pairs a target column name with the delegate that writes one value of that column into a binary
 * import row.
 */
using Kdbndp;
using System;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Extract
{
    internal class KdbndpColumnDef
    {
        public string ColumnName { get; set; }
        public Action<KdbndpBinaryImporter, object> Write { get; set; }

        public override string ToString()
        {
            return $"ColumnDefinition (ColumnName = {ColumnName}, Serialize = {Write})";
        }
    }
}
