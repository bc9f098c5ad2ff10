using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// Instance contains all schema informations of a <see cref="IDataSource"/>.
    /// Provider by <see cref="IDataSourceSchemaResolver.Resolve(IDataSource)"/>.
    /// </summary>
    public interface IDatasourceSchema
    {
        /// <summary>
        /// Provider identifier of the resolved datasource.
        /// </summary>
        string Provider { get; }

        /// <summary>
        /// Tables found in the datasource, each with its columns.
        /// </summary>
        IReadOnlyList<ITableSchema> Tables { get; }

        /// <summary>
        /// Foreign key constraints. Each one links a referencing column to a referenced column and
        /// is turned into one relation.
        /// </summary>
        IReadOnlyList<IForeignKey> ForeignKeys { get; }
    }
}
