/*
 * Creates bindings, either generically from a unit plus extra parameters, or directly as table,
 * column and relation bindings.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

public interface IBindingFactory
{
	#region Methods
	Binding CreateBinding(object unit, params object[] parameters);
	Binding CreateTableBinding(string name, string schema);
	Binding CreateColumnBinding(string name);
	Binding CreateRelationBinding(string name, RelationEnd relationEnd);
	#endregion
}
