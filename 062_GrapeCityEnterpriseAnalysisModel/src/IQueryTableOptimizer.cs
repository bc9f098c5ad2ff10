
/*
 * Contract for a step that takes a query table and returns a query table.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public interface IQueryTableOptimizer
    {
        QueryTable Optimize(QueryTable table);
    }
}
