/*
 * Kinds of binding; TableBinding passes Table to its base constructor.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum BindingType
{
	Table,
	Column,
	Relation
}
