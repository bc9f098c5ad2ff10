/*
 * Lists four aggregation cases, Normal and AvgOnAvg, each with a _PartitionBy and a _GroupBy form;
 * their implicit values follow declaration order.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 在Provider中的同类型表格使用该枚举对象
    /// </summary>
    internal enum AggregationCalcValueType
    {
        Aggregation_Normal_PartitionBy,
        Aggregation_Normal_GroupBy,
        Aggregation_AvgOnAvg_PartitionBy,
        Aggregation_AvgOnAvg_GroupBy,
    }
}
