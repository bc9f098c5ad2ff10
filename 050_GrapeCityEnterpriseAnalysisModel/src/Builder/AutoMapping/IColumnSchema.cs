using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// <para>
    /// Column schema type.
    /// </para>
    /// </summary>
    public interface IColumnSchema
    {
        /// <summary>
        /// Column name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// DB data type of this column.
        /// </summary>
        public Type DbDataType { get; }

        /// <summary>
        /// True when the column accepts null values.
        /// </summary>
        public bool IsNullable { get; }

        /// <summary>
        /// True when column values must be unique. Relation validation (codes 96044 and 96045)
        /// checks this flag on the attributes the relation joins.
        /// </summary>
        public bool IsUnique { get; }

        /// <summary>
        /// <para>
        /// Supplement string of this column's data type.
        /// </para>
        /// <example>
        /// Oracle:
        /// 'NVARCHAR2(255)' => 'NVARCHAR2'
        /// '(255' => 'NVARCHAR2'
        /// 'NUMBER(*,0)' => NUMBER
        /// 'NUMBER(1,0)' => NUMBER
        /// </example>
        /// </summary>
        public string TypeSupplement { get; }

        /// <summary>
        /// True when date-time values of the column carry a time zone.
        /// </summary>
        public bool? IsContainTimeZone => null;

        /// <summary>
        /// True when the column's type cannot be queried in direct mode.
        /// </summary>
        public bool? IsUnsupported => null;

    }

}
