/*
 * Lists four rank cases, Normal and Divide, each in a _GroupBy and a _PartitionBy form;
 * Normal_GroupBy comes first, so its value is 0.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 在Provider中的同类型表格使用该枚举对象
    /// </summary>
    internal enum RankCalcValueType
    {
        Normal_GroupBy,
        Normal_PartitionBy,
        Divide_GroupBy,
        Divide_PartitionBy,
    }
}
