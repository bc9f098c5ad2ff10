/*
 * An observer that is notified with AttributeInfo values while commands are processed.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Extensibility;

public interface ICommandProcessingObserver
{
	#region Methods
	void Notify(AttributeInfo attributeInfo);
	#endregion
}
