/*
 * Maps each logical COT column type to a MonetDB SQL type name. Text and Base64 share clob,
 * Boolean becomes a one-byte tinyint and Guid a 36-character varchar.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace GrapeCity.Enterprise.CotManager.Internal
{
    internal static class DataTypeHelper
    {
        private const string MONETDB_NUMBER = "double";
        private const string MONETDB_TEXT = "clob";
        private const string MONETDB_DATETIME = "timestamp";
        private const string MONETDB_DATE = "date";
        /// <summary>
        /// tinyint holds the bytes 0, 1 and 2 that BooleanWriter writes for false, true and the
        /// default null.
        /// </summary>
        private const string MONETDB_BOOL = "tinyint";
        /// <summary>
        /// 36 characters fits a Guid in "D" format, which is what GuidWriter emits for Guid values.
        /// </summary>
        private const string MONETDB_GUID = "varchar(36)";

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for any enum value not listed here,
        /// so a new logical type needs an entry before it can be mapped.
        /// </summary>
        private static readonly IReadOnlyDictionary<CotColumnLogicalDataType, string> _restrictedMapping = 
            new Dictionary<CotColumnLogicalDataType, string>()
            {
                { CotColumnLogicalDataType.Number, MONETDB_NUMBER },
                { CotColumnLogicalDataType.Text, MONETDB_TEXT },
                { CotColumnLogicalDataType.DateTime, MONETDB_DATETIME },
                { CotColumnLogicalDataType.Date, MONETDB_DATE },
                { CotColumnLogicalDataType.Boolean, MONETDB_BOOL },
                { CotColumnLogicalDataType.Guid, MONETDB_GUID },
                { CotColumnLogicalDataType.Base64, MONETDB_TEXT }
            };

        public static string LogicalDataTypeToMonetDataType(CotColumnLogicalDataType logicalDataType)
            => _restrictedMapping[logicalDataType];
        
    }
}
