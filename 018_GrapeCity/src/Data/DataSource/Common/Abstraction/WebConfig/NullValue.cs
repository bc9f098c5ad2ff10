namespace GrapeCity.Data.DataSource.Common.Abstraction.WebConfig
{
    /// <summary>
    /// Nullable value symbol.
    /// </summary>
    public enum NullValue
    {
        /// <summary>
        /// Null
        /// </summary>
        Null, 
        /// <summary>
        /// None
        /// </summary>
        None
    }
}
