using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// An aggregated value; the row stream reserves a type code for it.
    /// </summary>
    public abstract class Aggregate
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
                    return count == 0 ? null : (object)(Convert.ToDecimal(_sum.Value) / count);
                }
            }
        }
    }
}
