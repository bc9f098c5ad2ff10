namespace GrapeCity.Enterprise.Dashboards.Core.Models
{
    /// <summary>
    /// How a pivot value is aggregated; AVG is computed from CNT and SUM (see Aggregator).
    /// </summary>
    public enum AggregationTypes
    {
        CNT,
        SUM,
        AVG,
        MAX,
        MIN
    }

    /// <summary>
    /// A part taken from a column; None is the column itself.
    /// </summary>
    public enum SubColumnTypes
    {
        None
    }

    /// <summary>
    /// How a filter's ranges are matched (see the plug-in's FilterViewModelValidator).
    /// </summary>
    public enum SlicerTypes
    {
        CheckPoint,
        Between,
        GreaterThan,
        LessThan,
        Contains,
        Like,
        Unlike
    }

    public enum SortOrders
    {
        Ascending,
        Descending
    }
}
