namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// Represents Foreign Key constraint that refers to other table columns,
    /// and will be replaced to DSC's relation element that links between
    /// two DSC's entity.
    /// </summary>
    public interface IForeignKey
    {
        /// <summary>
        /// Constraint name.
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Referencing table's schema.
        /// </summary>
        string Schema { get; set; }

        /// <summary>
        /// Referencing table name.
        /// </summary>
        string ReferencingTable { get; }

        /// <summary>
        /// Referencing column name on referencing table.
        /// </summary>
        string ReferencingColumn { get; }

        /// <summary>
        /// Referenced table's schema.
        /// </summary>
        string ReferencedSchema { get; }

        /// <summary>
        /// Referenced table name, that is referenced from referencing table.
        /// </summary>
        string ReferencedTable { get; }

        /// <summary>
        /// Referenced column name on referenced table.
        /// </summary>
        string ReferencedColumn { get; }

        /// <summary>
        /// Tells which side of the constraint is the "one" side and which is the "many" side.
        /// OneToMany and ManyToOne are the only choices.
        /// </summary>
        Cardinality Cardinality { get; }

    }

    /// <summary>
    /// The set lists only the two directional forms. One-to-one and many-to-many are not
    /// represented.
    /// </summary>
    public enum Cardinality { OneToMany, ManyToOne }
}
