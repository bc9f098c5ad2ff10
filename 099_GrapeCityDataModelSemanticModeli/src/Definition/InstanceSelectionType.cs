/*
 * Instance selection choices; Dropdown is the zero value and default.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum InstanceSelectionType
{
	Dropdown,
	FilteredList,
	List,
	MandatoryFilter,
	Typing,
	SuggestOnly,
	Random,
	AsTopItem
}
