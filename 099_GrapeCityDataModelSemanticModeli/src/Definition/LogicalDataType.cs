/*
 * Logical type choices, with Null as the zero and default value.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum LogicalDataType
{
	Null,
	DateTime,
	Date,
	General,
	DynamicAttribute
}
