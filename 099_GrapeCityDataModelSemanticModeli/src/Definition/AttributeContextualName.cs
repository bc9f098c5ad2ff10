/*
 * Attribute contextual naming choices; Attribute is the zero value and default.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum AttributeContextualName
{
	Attribute,
	Role,
	Merge,
	Value,
	Name,
	Default,
	Auto
}
