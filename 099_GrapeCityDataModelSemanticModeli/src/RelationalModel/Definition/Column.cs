/*
 * Describes one column of a table, view or reader result. Name, type, size and nullability are
 * fixed at construction. IsReadOnly, precision, scale and ProviderType stay settable and are
 * filled by object initializers, as SchemaProvider does.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System;
    using SemanticModeling.Data.Definition;

    public sealed class Column : SchemaItem
    {
        public Column(string name, Type dataType, int size, bool isNullable, bool isAutoIncrement, bool isLong)
            : base(name)
        {
            DataType = dataType;
            Size = size;
            IsNullable = isNullable;
            IsAutoIncrement = isAutoIncrement;
            IsLong = isLong;
        }

        public Type DataType { get; private set; }
        public int Size { get; private set; }
        public bool IsNullable { get; private set; }
        public bool IsAutoIncrement { get; private set; }
        public bool IsLong { get; private set; }
        /// <summary>
        /// A plain setter. Defaults to false unless set after construction.
        /// </summary>
        public bool IsReadOnly { get; set; }
        public int NumericPrecision { get; set; }
        public int NumericScale { get; set; }
        public int ProviderType { get; set; }
    }
}
