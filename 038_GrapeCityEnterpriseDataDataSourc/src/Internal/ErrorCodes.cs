using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataSource.Snowflake.Internal
{
    /// <summary>
    /// The Snowflake provider's names for the common error codes it raises.
    /// </summary>
    internal static class ErrorCodes
    {
        public const GcErrorCode UnsupportedCollectionName = GcErrorCode.CollectionNotSupported;
    }
}
