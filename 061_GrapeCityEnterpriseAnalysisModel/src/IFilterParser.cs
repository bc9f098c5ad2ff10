/*
 * Produces one DaxExpressionItem from filter input; ParseFilter takes no arguments, so the input
 * comes from the implementing object's state.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// Filter解析
    /// </summary>
    internal interface IFilterParser
    {
        DaxExpressionItem ParseFilter();
    }
}
