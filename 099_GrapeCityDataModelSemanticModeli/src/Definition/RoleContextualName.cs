/*
 * Role contextual naming choices; Default is zero, so it is the default.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum RoleContextualName
{
	Default,
	Role,
	Merge,
	None
}
