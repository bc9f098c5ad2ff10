/*
 * Produces the SQL Server type name for a column, adding length, precision or scale where needed,
 * by reading the column's numeric ProviderType as a private type code. Fixed-length binary and
 * character types are clamped to the largest explicit length SQL Server allows. Variable-length
 * ones switch to max above that length. Table-valued and user-defined codes, and any code not
 * named in the enum, raise NotSupportedException.
 */
using System;
using System.Globalization;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal class MsSqlDataTypeResolver
    {
        /// <summary>
        /// These are the largest explicit lengths SQL Server accepts: 8000 bytes for binary and
        /// single-byte character types, and 4000 characters for nchar and nvarchar, which use two
        /// bytes per character.
        /// </summary>
        private const int MaxBinarySize = 8000;
        private const int MaxCharSize = 8000;
        private const int MaxNCharSize = 4000;

        /// <summary>
        /// Resolve casts by number, so these values must match the codes stored in
        /// Column.ProviderType. Unlisted numbers such as 24, 26 to 28 and 35 to 100 fall to the
        /// default case.
        /// </summary>
        private enum MsSqlDbType
        {
            BigInt = 0,
            Binary = 1,
            Bit = 2, 
            Char = 3,
            DateTime = 4,
            Decimal = 5,
            Float = 6,
            Image = 7,
            Int = 8,
            Money = 9,
            NChar = 10,
            NText = 11,
            NVarChar = 12,
            Real = 13,
            UniqueIdentifier = 14,
            SmallDateTime = 15,
            SmallInt = 16,
            SmallMoney = 17,
            Text = 18,
            Timestamp = 19,
            TinyInt = 20,
            VarBinary = 21,
            VarChar = 22,
            Variant = 23,
            Xml = 25,
            Udt = 29,
            Structured = 30, 
            Date = 31,
            Time = 32,
            DateTime2 = 33,
            DateTimeOffset = 34,

            HierarchyId = 101,
            Geography = 102,
            Geometry = 103,
        }

        public string Resolve(Column column)
        {
            switch ((MsSqlDbType)column.ProviderType)
            {
                case MsSqlDbType.BigInt: return "bigint";
                // Fixed-length sizes are clamped: a binary or char column of size 9000 gives
                // "binary (8000)" or "char (8000)", and an nchar column of 5000 gives "nchar
                // (4000)".
                case MsSqlDbType.Binary:return string.Format("binary ({0})", Math.Min(column.Size, MaxBinarySize));
                case MsSqlDbType.Bit: return "bit";
                case MsSqlDbType.Char: return string.Format("char ({0})", Math.Min(column.Size, MaxCharSize));
                case MsSqlDbType.Date: return "date";
                case MsSqlDbType.DateTime: return "datetime";
                case MsSqlDbType.DateTime2: return "datetime2";
                case MsSqlDbType.DateTimeOffset: return "datetimeoffset";
                // Precision and scale are written as stored, so 18 and 2 give "decimal (18, 2)";
                // float uses only the precision.
                case MsSqlDbType.Decimal: return string.Format("decimal ({0}, {1})", column.NumericPrecision, column.NumericScale);
                case MsSqlDbType.Float: return string.Format("float ({0})", column.NumericPrecision);
                case MsSqlDbType.Image: return "image";
                case MsSqlDbType.Int: return "int";
                case MsSqlDbType.Money: return "money";
                case MsSqlDbType.NChar: return string.Format("nchar ({0})", Math.Min(column.Size, MaxNCharSize));
                case MsSqlDbType.NText: return "ntext";
                // Variable-length types use max only strictly above the limit: nvarchar 4000 stays
                // "nvarchar (4000)" while 4001 becomes "nvarchar (max)". The number is formatted
                // with the invariant culture.
                case MsSqlDbType.NVarChar: return string.Format("nvarchar ({0})", column.Size > MaxNCharSize ? "max" : column.Size.ToString(CultureInfo.InvariantCulture));
                case MsSqlDbType.Real: return "real";
                case MsSqlDbType.SmallDateTime: return "smalldatetime";
                case MsSqlDbType.SmallInt: return "smallint";
                case MsSqlDbType.SmallMoney: return "smallmoney";
                // Table-valued and user-defined types have no type string here, so they fail with
                // a descriptive message instead of reaching the bare default exception.
                case MsSqlDbType.Structured: throw new NotSupportedException("Table-valued types are not supported.");
                case MsSqlDbType.Text: return "text";
                case MsSqlDbType.Time: return "time";
                case MsSqlDbType.Timestamp: return "timestamp";
                case MsSqlDbType.TinyInt: return "tinyint";
                case MsSqlDbType.Udt: throw new NotSupportedException("User defined types are not supported");
                case MsSqlDbType.UniqueIdentifier: return "uniqueidentifier";
                case MsSqlDbType.VarBinary: return string.Format("varbinary ({0})", column.Size > MaxBinarySize ? "max" : column.Size.ToString(CultureInfo.InvariantCulture));
                case MsSqlDbType.VarChar: return string.Format("varchar ({0})", column.Size > MaxCharSize ? "max" : column.Size.ToString(CultureInfo.InvariantCulture));
                case MsSqlDbType.Variant: return "sql_variant";
                case MsSqlDbType.Xml: return "xml";
                case MsSqlDbType.HierarchyId: return "hierarchyid";
                case MsSqlDbType.Geography: return "geography";
                case MsSqlDbType.Geometry: return "geometry";

                default:
                    // Reached for any number not named in the enum, and for named values without a
                    // case.
                    throw new NotSupportedException();
            }
        }
    }
}
