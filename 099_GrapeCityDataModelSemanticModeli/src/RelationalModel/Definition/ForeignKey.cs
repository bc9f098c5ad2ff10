/*
 * Models a foreign key as its schema and name, the name of the key it references, and a list of
 * source-to-target column pairs. Each ConstraintRelation joins two ColumnReferences. A
 * ColumnReference names a column by schema, table and column strings rather than by object
 * reference.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System.Collections.Generic;

    public sealed class ForeignKey : Constraint
    {
        public ForeignKey(string schema, string name, string referencedKeyName, IEnumerable<ConstraintRelation> relations)
            : base(schema, name)
        {
            ReferencedKeyName = referencedKeyName;
            // The sequence is stored as given. A lazily evaluated sequence is therefore evaluated
            // again on each enumeration.
            Relations = relations;
        }

        public string ReferencedKeyName { get; private set; }
        public IEnumerable<ConstraintRelation> Relations { get; private set; }
    }

    public sealed class ConstraintRelation
    {
        public ConstraintRelation(ColumnReference source, ColumnReference target)
        {
            Source = source;
            Target = target;
        }

        public ColumnReference Source { get; private set; }
        public ColumnReference Target { get; private set; }
    }

    public sealed class ColumnReference
    {
        /// <summary>
        /// Any part may be null; nothing here checks the values.
        /// </summary>
        public ColumnReference(string tableSchema, string tableName, string columnName)
        {
            TableSchema = tableSchema;
            TableName = tableName;
            ColumnName = columnName;
        }

        public string TableSchema { get; private set; }
        public string TableName { get; private set; }
        public string ColumnName { get; private set; }
   }
}
