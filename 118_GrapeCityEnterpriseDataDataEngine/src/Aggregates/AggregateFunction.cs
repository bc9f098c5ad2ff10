namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// The aggregate applied to a field; None marks a field that is not aggregated.
    /// </summary>
    public enum AggregateFunction
    {
        None,
        Count,
        Sum,
        Avg,
        Min,
        Max
    }
}
