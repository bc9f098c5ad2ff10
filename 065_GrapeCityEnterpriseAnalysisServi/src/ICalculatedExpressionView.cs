/*
 * Read-only view of a calculated expression: owning entity, name, data type, expression text,
 * kind, and hidden and error flags.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface ICalculatedExpressionView
    {
        string EntityId { get; }
        string Name { get; }
        AttributeViewLogicalDataType DataType { get; }
        string Expression { get; }
        CalculatedExpressionViewType Type { get; }
        bool IsHidden { get; }
        bool IsError { get; }
    }
}
