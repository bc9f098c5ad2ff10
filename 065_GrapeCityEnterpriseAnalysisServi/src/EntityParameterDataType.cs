/*
 * Value types that the literal value of an entity parameter can carry.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public enum EntityParameterDataType
    {
        Number,
        Text,
        Date,
        DateTime,
        Boolean
    }
}
