/*
 * Value selection modes; None is the zero value and default.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum ValueSelection
{
	None,
	Dropdown,
	List,
	Both,
	Values,
	Combo,
	All
}
