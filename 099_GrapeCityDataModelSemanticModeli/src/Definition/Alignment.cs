/*
 * Horizontal alignment choices; General is the zero value and default.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum Alignment
{
	General,
	Left,
	Center,
	Right,
	None,
	Near
}
