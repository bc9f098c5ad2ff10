/*
 * Read-only view of a model attribute: id, name, logical type, CLR type name, visibility,
 * visualization hint and timezone flag.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IAttributeView
    {
        string Id { get; }
        string Name { get; }
        AttributeViewLogicalDataType DataType { get; }
        string CLRDataTypeName { get; }
        bool IsHidden { get; }
        AttributeViewDataVizAIHint DataVizAIHint { get; }
        bool? IsContainTimeZone { get; }
    }
}
