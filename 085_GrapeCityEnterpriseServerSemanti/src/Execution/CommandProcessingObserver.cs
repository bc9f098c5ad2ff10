/*
 * Observer whose Notify ignores every attribute it receives, so notifications passed to it have no
 * effect.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.Enterprise.Server.Semantic.Execution
{
    internal class CommandProcessingObserver : ICommandProcessingObserver
    {
        public void Notify(AttributeInfo attributeInfo)
        {
        }
    }
}
