/*
 * An index or key constraint with its columns. IsPrimaryKey and IsUnique are stored exactly as
 * passed, with no check that a primary key is also marked unique.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System.Collections.Generic;

    public sealed class Index : Constraint
    {
        public Index(string schema, string name, bool isPrimaryKey, bool isUnique,
            IEnumerable<IndexedColumn> columns)
            : base(schema, name)
        {
            IsPrimaryKey = isPrimaryKey;
            IsUnique = isUnique;
            Columns = columns;
        }

        public bool IsPrimaryKey { get; private set; }
        public bool IsUnique { get; private set; }
        public IEnumerable<IndexedColumn> Columns { get; private set; }
    }
}
