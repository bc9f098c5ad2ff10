using System;

namespace GrapeCity.Enterprise.Data.DataSource.ODBC.Internal
{
    /// <summary>
    /// Maps the ODBC SQL type codes reported in the DATA_TYPE column of SQLColumns to the CLR type
    /// OdbcDataReader returns for them; unknown codes give typeof(object).
    /// </summary>
    internal static class OdbcDataTypeMappings
    {
        public static Type GetClrType(short sqlType)
        {
            switch (sqlType)
            {
                case 1:    // SQL_CHAR
                case 12:   // SQL_VARCHAR
                case -1:   // SQL_LONGVARCHAR
                case -8:   // SQL_WCHAR
                case -9:   // SQL_WVARCHAR
                case -10:  // SQL_WLONGVARCHAR
                    return typeof(string);
                case 2:    // SQL_NUMERIC
                case 3:    // SQL_DECIMAL
                    return typeof(decimal);
                case 4:    // SQL_INTEGER
                    return typeof(int);
                case 5:    // SQL_SMALLINT
                    return typeof(short);
                case -6:   // SQL_TINYINT
                    return typeof(byte);
                case -5:   // SQL_BIGINT
                    return typeof(long);
                case 7:    // SQL_REAL
                    return typeof(float);
                case 6:    // SQL_FLOAT
                case 8:    // SQL_DOUBLE
                    return typeof(double);
                case -7:   // SQL_BIT
                    return typeof(bool);
                case 9:    // SQL_DATE (ODBC 2) / SQL_DATETIME
                case 11:   // SQL_TIMESTAMP (ODBC 2)
                case 91:   // SQL_TYPE_DATE
                case 93:   // SQL_TYPE_TIMESTAMP
                    return typeof(DateTime);
                case 10:   // SQL_TIME (ODBC 2)
                case 92:   // SQL_TYPE_TIME
                    return typeof(TimeSpan);
                case -2:   // SQL_BINARY
                case -3:   // SQL_VARBINARY
                case -4:   // SQL_LONGVARBINARY
                    return typeof(byte[]);
                case -11:  // SQL_GUID
                    return typeof(Guid);
                default:
                    return typeof(object);
            }
        }
    }
}
