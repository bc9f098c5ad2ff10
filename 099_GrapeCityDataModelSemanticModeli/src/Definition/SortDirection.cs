/*
 * Sort direction choices; Unsorted is an alias of None, the zero value.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum SortDirection
{
	None,
	Ascending,
	Descending,
	Unsorted = None
}
