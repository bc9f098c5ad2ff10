/*
 * Declares the parts a calculated-value builder returns as IDaxElement nodes: a window function
 * chosen by name, a source table with optional filters, partition and order clauses, a frame, and
 * the inner expression.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal interface ICalcValueBuilder
    {
        IDaxElement GetWindowFun(string windowFunctionName);
        IDaxElement GetTable(Column[] divideByGroupColumns, IDaxElement filterExpression = null, System.Collections.Generic.IEnumerable<IDaxElement> calcFilters = null, string aggrTypeStr = null);
        IDaxElement GetPartitionBy(Column[] divideByColumns);
        IDaxElement GetOrderBy(ComputationalValue valueOfCalcValue, string order, string specialType = null);
        IDaxElement GetFrame(string rangeOrRow, object p1, string p2, object p3 = null, string p4 = null);
        IDaxElement GetInnerExpression(string aggrTypeStr = null);
    }
}
