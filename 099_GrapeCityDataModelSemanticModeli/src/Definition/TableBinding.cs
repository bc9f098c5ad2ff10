/*
 * A binding fixed to BindingType.Table, optionally with a name.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public class TableBinding : Binding
{
	public TableBinding() : base(BindingType.Table)
	{
	}
	public TableBinding(string name) : base(BindingType.Table, name)
	{
	}
}
