/*
 * Validates an aggregate function and its state objects, wraps each state in a Variant, and passes
 * them to Aggregate.Create for Max, Min, Count, Sum and Avg. The data reader adapter calls it with
 * the raw column values it reads as the states.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace SemanticModelDataProvider.Aggregates
{
    /// <summary>
    /// 聚合工厂类
    /// </summary>
    internal static class AggregateFactory
    {
        /// <summary>
        /// 创建聚合
        /// </summary>
        /// <param name="function">聚合函数</param>
        /// <param name="states">聚合状态</param>
        /// <returns>聚合</returns>
        /// <exception cref="ArgumentException">函数不是聚合函数或聚合函数不支持</exception>
        /// <exception cref="ArgumentNullException">聚合状态为空</exception>
        internal static Aggregate CreateAggregate(AggregateFunction function, params object[] states)
        {
            // This check runs before the null check on states, so None with null states reports
            // the function error rather than the null one.
            if (function == AggregateFunction.None)
            {
                throw new ArgumentException(Resources.SemanticModelDataProvider.FunctionIsNotAggregateMessage);
            }

            if (states == null)
            {
                throw new ArgumentNullException(nameof(states));
            }

            // States are converted in order, so Sum with states 3 and 4 passes two Variants
            // together. An empty states array gives an empty Variant array, which is still passed
            // on.
            var variants = states.Select(state => Variant.FromObject(state)).ToArray();
            switch (function)
            {
                case AggregateFunction.Max:
                case AggregateFunction.Min:
                case AggregateFunction.Count:
                case AggregateFunction.Sum:
                case AggregateFunction.Avg:
                    return Aggregate.Create(function, variants);

                default:
                    throw new ArgumentException(
                        string.Format(
                            Resources.SemanticModelDataProvider.AggregateFunctionIsNotSupportMessage,
                            function));
            }
        }
    }
}
