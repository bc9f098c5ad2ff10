namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// Tells which aggregate function a field of a result carries.
    /// </summary>
    public interface IAggregateDataProvider
    {
        AggregateFunction GetAggregateFunction(string fieldName);
    }
}
