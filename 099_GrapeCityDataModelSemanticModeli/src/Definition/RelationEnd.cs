namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// Selects the end passed to IBindingFactory.CreateRelationBinding; Source is zero.
/// </summary>
public enum RelationEnd
{
	Source,
	Target,
	Destination = Target
}
