/*
 * Role tags for the columns a pivot query produces; PivotTableBuilder stores one beside each
 * output column.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine
{
    public enum PivotElementTypeEnum
    {
        Dimension,
        Value,
        ValueForCalcValue,
        CalcValue,
        ValueForCalcFilter,
        CalcValueForCalcFilter,
        CalcFilter,
        Order,
        OrderByValue,
        OrderByManual,
        OrderByAuto,
        First,
        Measure,
        CalculatedMeasure
    }
}
