using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// An aggregated value; the row stream reserves a type code for it. It converts as its value, so
    /// the row stream writes it under its column's declared type.
    /// </summary>
    public abstract class Aggregate : IConvertible
    {
        protected Aggregate(AggregateFunction function)
        {
            Function = function;
        }

        public AggregateFunction Function { get; }

        /// <summary>
        /// The aggregated result; null when there was nothing to aggregate.
        /// </summary>
        public abstract object Value { get; }

        /// <summary>
        /// Builds the aggregate from its states: Count, Sum, Min and Max from their one value, Avg
        /// from its count and sum (in that order).
        /// </summary>
        public static Aggregate Create(AggregateFunction function, params Variant[] states)
        {
            if (states == null)
            {
                throw new ArgumentNullException(nameof(states));
            }

            switch (function)
            {
                case AggregateFunction.Count:
                case AggregateFunction.Sum:
                case AggregateFunction.Min:
                case AggregateFunction.Max:
                    if (states.Length != 1)
                    {
                        throw new ArgumentException($"{function} takes one state.", nameof(states));
                    }

                    return new SingleStateAggregate(function, states[0]);
                case AggregateFunction.Avg:
                    if (states.Length != 2)
                    {
                        throw new ArgumentException("Avg takes a count and a sum.", nameof(states));
                    }

                    return new AverageAggregate(states[0], states[1]);
                default:
                    throw new ArgumentException($"{function} is not an aggregate function.", nameof(function));
            }
        }

        public override string ToString() => Value?.ToString() ?? string.Empty;

        TypeCode IConvertible.GetTypeCode() => Convert.GetTypeCode(Value);
        bool IConvertible.ToBoolean(IFormatProvider provider) => Convert.ToBoolean(Value, provider);
        byte IConvertible.ToByte(IFormatProvider provider) => Convert.ToByte(Value, provider);
        char IConvertible.ToChar(IFormatProvider provider) => Convert.ToChar(Value, provider);
        DateTime IConvertible.ToDateTime(IFormatProvider provider) => Convert.ToDateTime(Value, provider);
        decimal IConvertible.ToDecimal(IFormatProvider provider) => Convert.ToDecimal(Value, provider);
        double IConvertible.ToDouble(IFormatProvider provider) => Convert.ToDouble(Value, provider);
        short IConvertible.ToInt16(IFormatProvider provider) => Convert.ToInt16(Value, provider);
        int IConvertible.ToInt32(IFormatProvider provider) => Convert.ToInt32(Value, provider);
        long IConvertible.ToInt64(IFormatProvider provider) => Convert.ToInt64(Value, provider);
        sbyte IConvertible.ToSByte(IFormatProvider provider) => Convert.ToSByte(Value, provider);
        float IConvertible.ToSingle(IFormatProvider provider) => Convert.ToSingle(Value, provider);
        string IConvertible.ToString(IFormatProvider provider) => Convert.ToString(Value, provider);
        object IConvertible.ToType(Type conversionType, IFormatProvider provider) => Convert.ChangeType(Value, conversionType, provider);
        ushort IConvertible.ToUInt16(IFormatProvider provider) => Convert.ToUInt16(Value, provider);
        uint IConvertible.ToUInt32(IFormatProvider provider) => Convert.ToUInt32(Value, provider);
        ulong IConvertible.ToUInt64(IFormatProvider provider) => Convert.ToUInt64(Value, provider);

        private sealed class SingleStateAggregate : Aggregate
        {
            private readonly Variant _state;

            public SingleStateAggregate(AggregateFunction function, Variant state) : base(function)
            {
                _state = state ?? Variant.Null;
            }

            public override object Value => _state.Value;
        }

        private sealed class AverageAggregate : Aggregate
        {
            private readonly Variant _count;
            private readonly Variant _sum;

            public AverageAggregate(Variant count, Variant sum) : base(AggregateFunction.Avg)
            {
                _count = count ?? Variant.Null;
                _sum = sum ?? Variant.Null;
            }

            public override object Value
            {
                get
                {
                    if (_count.IsNull || _sum.IsNull)
                    {
                        return null;
                    }

                    var count = Convert.ToDecimal(_count.Value);
                    return count == 0 ? null : Convert.ToDecimal(_sum.Value) / count;
                }
            }
        }
    }
}
