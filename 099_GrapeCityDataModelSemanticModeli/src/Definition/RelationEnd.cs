namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// Selects the end passed to IBindingFactory.CreateRelationBinding; Source is zero.
/// </summary>
public enum RelationEnd
{
	Source,
	Target,
	Destination = Target,
	// The end of the referenced key: a role bound to it leads to at most one instance.
	Dependent = Target
}
