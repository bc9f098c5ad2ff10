/*
 * Abstract base for visitors that turn an IDaxElement into a DaxExpressionItem through one Visit
 * method.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal abstract class VisitDaxElementBase : IVisitDaxElement
    {
        public abstract DaxExpressionItem Visit(IDaxElement element);
    }
}
