namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// An aggregated value; the row stream reserves a type code for it.
    /// </summary>
    public abstract class Aggregate
    {
    }
}
