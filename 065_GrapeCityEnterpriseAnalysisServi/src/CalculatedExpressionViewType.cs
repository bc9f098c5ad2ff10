/*
 * Tells the kind of a calculated expression: measure or calculated column.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public enum CalculatedExpressionViewType
    {
        Measure,
        CalculatedColumn
    }
}
