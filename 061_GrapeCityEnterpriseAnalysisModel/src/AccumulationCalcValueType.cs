/*
 * Lists twelve accumulation cases: Running, MovingIncluding and MovingExcluding, each in Normal
 * and AvgOnAvg form. The six _PartitionBy members come first and the same six with _GroupBy
 * follow. No member has an explicit value, so reordering them changes their numbers.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 在Provider中的同类型表格使用该枚举对象
    /// </summary>
    internal enum AccumulationCalcValueType
    {
        RunningNormal_PartitionBy,
        RunningAvgOnAvg_PartitionBy,

        MovingIncludingNormal_PartitionBy,
        MovingIncludingAvgOnAvg_PartitionBy,

        MovingExcludingNormal_PartitionBy,
        MovingExcludingAvgOnAvg_PartitionBy,
        RunningNormal_GroupBy,
        RunningAvgOnAvg_GroupBy,

        MovingIncludingNormal_GroupBy,
        MovingIncludingAvgOnAvg_GroupBy,

        MovingExcludingNormal_GroupBy,
        MovingExcludingAvgOnAvg_GroupBy,
    }
}
