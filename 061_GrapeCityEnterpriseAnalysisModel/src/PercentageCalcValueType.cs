/*
 * Lists two percentage cases, one for each grouping suffix; Percent_GroupBy comes first, so its
 * value is 0.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 在Provider中的同类型表格使用该枚举对象
    /// </summary>
    internal enum PercentageCalcValueType
    {
        Percent_GroupBy,
        Percent_PartitionBy,
    }
}
