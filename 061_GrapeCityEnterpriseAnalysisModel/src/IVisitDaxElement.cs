/*
 * Turns an IDaxElement node into a DaxExpressionItem, the same result type that IFilterParser
 * returns.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal interface IVisitDaxElement
    {
        DaxExpressionItem Visit(IDaxElement element);
    }
}
