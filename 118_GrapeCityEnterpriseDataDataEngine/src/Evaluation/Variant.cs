using System;

namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
    /// <summary>
    /// A value of any type as the data engine carries it; null and DBNull both become the empty
    /// variant.
    /// </summary>
    public sealed class Variant
    {
        public static readonly Variant Null = new Variant(null);

        private Variant(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public bool IsNull => Value == null;

        public static Variant FromObject(object value)
        {
            if (value is Variant variant)
            {
                return variant;
            }

            return value == null || value == DBNull.Value ? Null : new Variant(value);
        }

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
