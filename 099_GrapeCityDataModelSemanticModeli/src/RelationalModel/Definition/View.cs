/*
 * A database view with the same shape as Table. The constructor without a description leaves
 * Description null.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System.Collections.Generic;

    public sealed class View : TableItem
    {
        public View(string schema, string name, IEnumerable<Column> columns)
            : base(schema, name, columns)
        {
        }

        public View(string schema, string name, IEnumerable<Column> columns, string description)
            : base(schema, name, columns, description)
        {
        }
    }
}
