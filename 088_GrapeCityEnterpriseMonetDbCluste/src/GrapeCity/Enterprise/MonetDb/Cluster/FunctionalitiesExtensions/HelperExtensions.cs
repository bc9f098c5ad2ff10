/*
 * Extension helpers that map attribute logical types to CLR types, map CLR types to column logical
 * types, record row counts on successful entity results, and test for null or DBNull.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.FunctionalitiesExtensions
{
    internal static class HelperExtensions
    {
        /// <summary>
        /// Date and DateTime both map to System.DateTime. Any other enum value throws
        /// InvalidOperationException.
        /// </summary>
        public static Type GetCLRType(this AttributeLogicalDataType dataType)
        {
            switch (dataType)
            {
                case AttributeLogicalDataType.Number:
                    return typeof(double);
                case AttributeLogicalDataType.Boolean:
                    return typeof(bool);
                case AttributeLogicalDataType.Date:
                case AttributeLogicalDataType.DateTime:
                    return typeof(DateTime);
                case AttributeLogicalDataType.Guid:
                    return typeof(Guid);
                case AttributeLogicalDataType.Text:
                    return typeof(string);
                default:
                    throw new InvalidOperationException($"Invalid dataType as {dataType} in attribute");
            }
        }
        
        public static DbColumnLogicalDataType GetDataType(this Type clrType)
        {
            // Type.GetTypeCode reports an enum's underlying integral type, so enums end up as
            // Number. Nullable types such as int? report Object and reach the default branch.
            var typeCode = Type.GetTypeCode(clrType);
            
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    return DbColumnLogicalDataType.Boolean;
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Decimal:
                case TypeCode.Single:
                case TypeCode.Double:
                    return DbColumnLogicalDataType.Number;
                case TypeCode.Char:
                case TypeCode.String:
                    return DbColumnLogicalDataType.Text;
                case TypeCode.DateTime:
                    return DbColumnLogicalDataType.DateTime;
                default:
                {
                    // Past the type codes above, only Guid, TimeSpan (stored as Text) and
                    // DateTimeOffset (stored as DateTime) are accepted. Anything else throws,
                    // including nullable types.
                    if (clrType == typeof(Guid)) return DbColumnLogicalDataType.GUID;
                    if (clrType == typeof(TimeSpan)) return DbColumnLogicalDataType.Text;
                    if (clrType == typeof(DateTimeOffset)) return DbColumnLogicalDataType.DateTime;
                    throw new InvalidOperationException($"invalid {clrType.Name} on storage type name.");
                }
            }
        }

        /// <summary>
        /// Only a SuccessEntityResult is updated; other result types are left as they are. Success
        /// is logged through the current GetDataContext only while RowCount still has no value, so
        /// later calls overwrite the count without logging again.
        /// </summary>
        public static void SetRowCount(this IEntityResult entityResult, long rowCount)
        {
            if (entityResult is SuccessEntityResult result)
            {
                if (!result.RowCount.HasValue)
                {
                    GetDataContext.Current?.LogSuccess(result.Entity, rowCount);
                }
                result.RowCount = rowCount;
            }
        }

        /// <summary>
        /// Treats DBNull.Value the same as a null reference.
        /// </summary>
        public static bool IsNull(this object value)
        {
            return value == null || value == DBNull.Value;
        }
    }
}
