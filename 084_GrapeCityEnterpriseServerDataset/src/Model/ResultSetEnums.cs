/*
 * Enums that steer a result-set query: which provider supplies the data, how missing parameters
 * and unknown types are handled, the query language, and the output format.
 */
namespace Grapecity.Enterprise.Server.Dataset.Model
{
    public enum DataProvider
    {
        Dataset = 0,

        DataSource = 1,

        DataModel = 2,
    }

    public enum MissParameterHandle
    {
        Default = 0,

        Error = 1,
    }

    public enum QueryType
    {
        None = 0,

        SQL = 1,

        Native = 2,

        WAX = 3,

        Tabular = 4,

        Semantic = 5,
    }

    /// <summary>
    /// Arrow is 0, so an unset ResultFormat field defaults to Arrow.
    /// </summary>
    public enum ResultFormat
    {
        Arrow = 0,

        Json = 1,
    }

    /// <summary>
    /// Ignore is 0, so an unset value of this enum means Ignore.
    /// </summary>
    public enum UnknownTypeHandle
    {
        Ignore = 0,

        Error = 1,

        CastToString = 2,
    }
}
