/*
 * Holds a target table's schema and name and renders them as quoted SQL identifiers. A blank or
 * whitespace schema yields only the quoted table name; otherwise the result is schema.table.
 */
using Kdbndp;
using System;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Extract
{
    internal class KdbndpTableDef
    {
        public string Schema { get; set; }
        public string TableName { get; set; }
        public string GetFullQualifiedTableName()
        {
            var cmdBuilder = new KdbndpCommandBuilder();
            if (String.IsNullOrWhiteSpace(Schema)) return cmdBuilder.QuoteIdentifier(TableName);
            return $"{cmdBuilder.QuoteIdentifier(Schema)}.{cmdBuilder.QuoteIdentifier(TableName)}";
        }

        public override string ToString()
        {
            return $"TableDefinition (Schema = {Schema}, TableName = {TableName})";
        }
    }
}
