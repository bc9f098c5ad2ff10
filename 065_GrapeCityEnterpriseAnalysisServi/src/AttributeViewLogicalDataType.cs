/*
 * Logical data types a model attribute can report, with Unknown for any other.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public enum AttributeViewLogicalDataType
    {
        Number,
        Text,
        Boolean,
        Binary,
        GUID,
        Date,
        DateTime,
        Unknown
    }
}
