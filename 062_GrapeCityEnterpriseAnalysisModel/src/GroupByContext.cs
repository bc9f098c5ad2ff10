/*
 * Column context for group-by columns; it adds nothing to the column context.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class GroupByContext : ColumnContext
    {

    }
}
