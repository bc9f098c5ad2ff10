namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    /// <summary>
    /// Kind of value one segment of a JSON schema tree reads; None means the Type property was not given.
    /// </summary>
    public enum SchemaSegmentSourceType
    {
        None,
        Number,
        String,
        DateTime,
        Array
    }
}
