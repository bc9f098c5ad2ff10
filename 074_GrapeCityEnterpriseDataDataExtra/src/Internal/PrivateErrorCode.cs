using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Internal
{
    /// <summary>
    /// Error codes of the MySQL adapter, named after the common codes the other adapters raise.
    /// </summary>
    internal static class PrivateErrorCode
    {
        public const GcErrorCode DatabaseInPathNotSuppoted = GcErrorCode.AdapterNotSupportDatabase;
        public const GcErrorCode TableNafInCacheDatabase = GcErrorCode.TableNameNotFoundInSchema;
        public const GcErrorCode ColumnIdentifierNotFound = GcErrorCode.ColumnNameNotFoundInSchema;
        public const GcErrorCode InvliadRestrictionValueLength = GcErrorCode.UnsupportedGetSchemaRestrictionValues;
        public const GcErrorCode InvalidSchemaCollectionName = GcErrorCode.UnsupportedCollectionNameOfGetSchema;
    }
}
