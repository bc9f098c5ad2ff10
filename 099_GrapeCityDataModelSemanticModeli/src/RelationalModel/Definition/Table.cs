/*
 * A base table with the same shape as View. The constructor without a description leaves
 * Description null.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System.Collections.Generic;

    public sealed class Table : TableItem
    {
        public Table(string schema, string name, IEnumerable<Column> columns)
            : base(schema, name, columns)
        {
        }

        public Table(string schema, string name, IEnumerable<Column> columns, string description)
            : base(schema, name, columns, description)
        {
        }
    }
}
