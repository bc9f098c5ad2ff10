using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// <para>
    /// Represents table schema.
    /// </para>
    /// </summary>
    public interface ITableSchema
    {
        /// <summary>
        /// Table name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Table schema.
        /// </summary>
        string Schema { get; }

        /// <summary>
        /// Column schema list.
        /// </summary>
        IReadOnlyList<IColumnSchema> Columns { get; }

    }

}
