/*
 * Shared base for Table and View. It holds schema, name, column list and an optional description.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System.Collections.Generic;

    public abstract class TableItem : RelationalSchemaItem
    {
        protected TableItem(string schema, string name, IEnumerable<Column> columns)
            : base(schema, name)
        {
            Columns = columns;
        }

        protected TableItem(string schema, string name, IEnumerable<Column> columns, string description)
            : this(schema, name, columns)
        {
            Description = description;
        }

        public IEnumerable<Column> Columns { get; private set; }
        public string Description { get; private set; }
    }
}
