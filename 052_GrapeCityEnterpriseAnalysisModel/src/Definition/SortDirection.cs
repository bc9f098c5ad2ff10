/*
 * Sort order values: None is 0, Ascending is 1, Descending is 2.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Definition
{
    public enum SortDirection
    {
        None = 0,
        Ascending = 1,
        Descending = 2
    }
}
