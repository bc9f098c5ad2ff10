/*
 * A parameter used by an entity, with its literal value, value type and multivalue flag.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IEntityParameter
    {
        string ParameterName { get; }
        string LiteralValue { get; }
        EntityParameterDataType ValueType { get; }
        bool IsMultivalued { get; }
    }
}
