/*
 * Maps Oracle column type names to a CLR type and an accessor delegate that reads one column of an
 * OracleDataReader, returning DBNull.Value for SQL NULL. The static constructor builds the typed
 * readers once. It registers them in a case-insensitive dictionary keyed by type name, and it
 * builds a short prefix list for schema type strings that carry precision in parentheses.
 * FindMappingForShemaType checks those prefixes first and otherwise defers to FindMapping.
 * FindMapping does the exact lookup and falls back to a generic object mapping for names it does
 * not know. Many type names share one accessor, so most integer and NUMBER aliases all come back
 * as decimal.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using GrapeCity.Data.DataSource.Common.Abstraction;

namespace GrapeCity.Enterprise.Data.DataSource.Oracle.Internal
{
    internal class OracleDataTypeMappings
    {
        /// <summary>
        /// Keyed by SqlType with an invariant ignore-case comparer, so "varchar2" and "VARCHAR2"
        /// resolve to the same entry; filled once in the static constructor and only read
        /// afterwards.
        /// </summary>
        static Dictionary<string, DbDataMap<OracleDataReader>> _mappings;
        /// <summary>
        /// Prefix entries that FindMappingForShemaType checks in list order before the exact
        /// dictionary lookup; they set SqlType and ClrType only.
        /// </summary>
        static List<DbDataMap<OracleDataReader>> _schemaFuzzyMatchList;

        /// <summary>
        /// Shared return value for SQL NULL, assigned DBNull.Value at the start of the static
        /// constructor so it is set before any accessor can run.
        /// </summary>
        static object _null;
        static DataAccessor<OracleDataReader> _bFileReader;
        static DataAccessor<OracleDataReader> _blobDataReader;
        static DataAccessor<OracleDataReader> _timestampReader;
        static DataAccessor<OracleDataReader> _timestampLTZReader;
        static DataAccessor<OracleDataReader> _timestampTZReader;
        static DataAccessor<OracleDataReader> _clobReader;
        static DataAccessor<OracleDataReader> _binaryReader;
        static DataAccessor<OracleDataReader> _intervalYMReader; 
        static DataAccessor<OracleDataReader> _intervalDSReader; 
        static DataAccessor<OracleDataReader> _dateReader;
        static DataAccessor<OracleDataReader> _charReader; 
        static DataAccessor<OracleDataReader> _decimalReader;
        static DataAccessor<OracleDataReader> _stringReader;
        static DataAccessor<OracleDataReader> _floatReader;
        static DataAccessor<OracleDataReader> _doubleReader;


        static OracleDataTypeMappings()
        {

            _null = DBNull.Value;
            // Returns DBNull for both a NULL BFILE and an empty one, so callers cannot tell them
            // apart; otherwise it returns the file contents as byte[] via Value.
            _bFileReader = (r, i) =>
            {
                var x = r.GetOracleBFile(i);
                if (x.IsNull || x.IsEmpty) return _null;
                return x.Value;
            };

            _blobDataReader = (r, i) =>
            {
                var x = r.GetOracleBlob(i);
                if (x.IsNull || x.IsNull) return _null;
                return x.Value;
            };

            // The three timestamp readers each use their Oracle-specific getter and unwrap Value,
            // matching the DateTime ClrType given for them in the table.
            _timestampReader = (r, i) =>
            {
                var x = r.GetOracleTimeStamp(i);
                if (x.IsNull) return _null;
                return x.Value;
            };

            _timestampLTZReader = (r, i) =>
            {
                var x = r.GetOracleTimeStampLTZ(i);
                if (x.IsNull) return _null;
                return x.Value;
            };

            _timestampTZReader = (r, i) =>
            {
                var x = r.GetOracleTimeStampTZ(i);
                if (x.IsNull) return _null;
                return x.Value;
            };

            // Like the BFILE reader, an empty CLOB or NCLOB comes back as DBNull rather than as an
            // empty string.
            _clobReader = (r, i) =>
            {
                var x = r.GetOracleClob(i);
                if (x.IsNull || x.IsEmpty) return _null;
                return x.Value;
            };

            // Used for RAW and both LONG RAW spellings; a zero-length value is reported as DBNull,
            // so an empty RAW yields DBNull instead of an empty byte array.
            _binaryReader = (r, i) =>
            {
                var x = r.GetOracleBinary(i);
                if (x.IsNull || x.Length ==0) return _null;
                return x.Value;
            };

            // Both interval readers unwrap Value, whose types match the ClrType entries: long for
            // year-to-month and TimeSpan for day-to-second.
            _intervalYMReader = (r, i) =>
            {
                var x = r.GetOracleIntervalYM(i);
                if (x.IsNull) return _null;
                return x.Value;
            };

            _intervalDSReader = (r, i) =>
            {
                var x = r.GetOracleIntervalDS(i);
                if (x.IsNull) return _null;
                return x.Value;
            };

            _dateReader = (r, i) =>
            {
                var x = r.GetOracleDate(i);
                if (x.IsNull) return _null;
                return x.Value;
            };

            _charReader = (r, i) =>
            {
                if (r.IsDBNull(i)) return _null;
                return r.GetChar(i).ToString();
            };

            // Serves NUMBER, DECIMAL, INTEGER, FLOAT, the INT16/INT32/INT64 names, Single and
            // UNSIGNED INTEGER, so all of them surface as decimal whatever their width.
            _decimalReader = (r, i) =>
            {
                var x = r.GetOracleDecimal(i);
                if (x.IsNull) return _null;
                // Rounding to 28 significant digits keeps the value within decimal precision;
                // Value still throws OverflowException for magnitudes beyond the decimal range,
                // such as 1E30.
                return OracleDecimal.SetPrecision(x, 28).Value;
            };

            // Shared by CHAR, NCHAR, VARCHAR2, NVARCHAR2, LONG and ROWID; it reads through
            // GetOracleString and unwraps Value, so a NULL becomes DBNull.
            _stringReader = (r, i) =>
            {
                var x = r.GetOracleString(i);
                if (x.IsNull) return _null;
                return x.Value;
            };

            // IsDBNull is tested first so GetFloat and GetDouble are only called on non-NULL
            // values; the result is boxed to object to fit the DataAccessor return.
            _floatReader = (reader, index) => (reader.IsDBNull(index)) ? _null : reader.GetFloat(index);
            _doubleReader = (reader, index) => (reader.IsDBNull(index)) ? _null : reader.GetDouble(index);

            // ToDictionary throws ArgumentException on a duplicate key under the ignore-case
            // comparer, and inside a static constructor that surfaces as
            // TypeInitializationException on first use of the class. Any new name must therefore
            // differ from every existing one by more than letter case. "LongRaw" and "Long Raw"
            // both stay because the space makes them distinct keys.
            _mappings = new List<DbDataMap<OracleDataReader>>()
            {

                new DbDataMap<OracleDataReader>{ SqlType = "BFILE", ClrType = typeof(byte[]), Accessor =_bFileReader},         //  1
                new DbDataMap<OracleDataReader>{ SqlType = "BLOB",  ClrType = typeof(byte[]), Accessor =_blobDataReader},         //  2           
                new DbDataMap<OracleDataReader>{ SqlType = "CHAR",  ClrType = typeof(string), Accessor =_stringReader},            //  3
                new DbDataMap<OracleDataReader>{ SqlType = "CLOB",  ClrType = typeof(string), Accessor =_clobReader},                      //  4
                new DbDataMap<OracleDataReader>{ SqlType = "DATE",  ClrType = typeof(DateTime), Accessor =_dateReader},             //  5
                new DbDataMap<OracleDataReader>{ SqlType = "FLOAT", ClrType = typeof(decimal), Accessor =_decimalReader},       //  6
                new DbDataMap<OracleDataReader>{ SqlType = "INTEGER",ClrType = typeof(decimal), Accessor =_decimalReader},       //  7
                new DbDataMap<OracleDataReader>{ SqlType = "DECIMAL", ClrType = typeof(decimal), Accessor =_decimalReader},      //  8
                new DbDataMap<OracleDataReader>{ SqlType = "IntervalYM", ClrType = typeof(long), Accessor =_intervalYMReader},   //  9
                new DbDataMap<OracleDataReader>{ SqlType = "IntervalDS", ClrType = typeof(TimeSpan), Accessor =_intervalDSReader},//  10
                new DbDataMap<OracleDataReader>{ SqlType = "LONG",  ClrType = typeof(string), Accessor =_stringReader},            //  11
                new DbDataMap<OracleDataReader>{ SqlType = "LongRaw",  ClrType = typeof(byte[]), Accessor = _binaryReader},       //  12
                new DbDataMap<OracleDataReader>{ SqlType = "NCHAR",  ClrType = typeof(string), Accessor =_stringReader},            //  13
                new DbDataMap<OracleDataReader>{ SqlType = "NCLOB",  ClrType = typeof(string), Accessor =_clobReader},                      //  14
                new DbDataMap<OracleDataReader>{ SqlType = "NUMBER",  ClrType = typeof(decimal), Accessor =_decimalReader},       //  15
                new DbDataMap<OracleDataReader>{ SqlType = "INT16",  ClrType = typeof(decimal), Accessor =_decimalReader},        //  16
                new DbDataMap<OracleDataReader>{ SqlType = "INT32",  ClrType = typeof(decimal), Accessor =_decimalReader},        //  17
                new DbDataMap<OracleDataReader>{ SqlType = "INT64",  ClrType = typeof(decimal), Accessor =_decimalReader},        //  18
                new DbDataMap<OracleDataReader>{ SqlType = "DOUBLE",  ClrType = typeof(double), Accessor =_doubleReader},       //  19
                new DbDataMap<OracleDataReader>{ SqlType = "Single",  ClrType = typeof(decimal), Accessor =_decimalReader},       //  20
                new DbDataMap<OracleDataReader>{ SqlType = "NVARCHAR2",  ClrType = typeof(string), Accessor =_stringReader},            //  21
                new DbDataMap<OracleDataReader>{ SqlType = "RAW",  ClrType = typeof(byte[]), Accessor = _binaryReader},       //  22
                new DbDataMap<OracleDataReader>{ SqlType = "ROWID",  ClrType = typeof(string), Accessor =_stringReader},            //  23
                new DbDataMap<OracleDataReader>{ SqlType = "TIMESTAMP",  ClrType = typeof(DateTime), Accessor =_timestampReader},  //  24
                new DbDataMap<OracleDataReader>{ SqlType = "TimeStampLTZ",  ClrType = typeof(DateTime), Accessor =_timestampLTZReader},  //  25
                new DbDataMap<OracleDataReader>{ SqlType = "TimeStampTZ",  ClrType = typeof(DateTime), Accessor =_timestampTZReader},  //  26
                new DbDataMap<OracleDataReader>{ SqlType = "UNSIGNED INTEGER",  ClrType = typeof(decimal), Accessor =_decimalReader},  //  27
                new DbDataMap<OracleDataReader>{ SqlType = "VARCHAR2",  ClrType = typeof(string), Accessor =_stringReader},            //  28

                new DbDataMap<OracleDataReader>{ SqlType = "BINARYFLOAT",  ClrType = typeof(float), Accessor =_floatReader},               //  60
                new DbDataMap<OracleDataReader>{ SqlType = "BINARYDOUBLE",  ClrType = typeof(double), Accessor =_doubleReader},            //  61
                new DbDataMap<OracleDataReader>{ SqlType = "Long Raw",  ClrType = typeof(byte[]), Accessor = _binaryReader},                     //  62
                new DbDataMap<OracleDataReader>{ SqlType = "BINARY_FLOAT",  ClrType = typeof(float), Accessor =_floatReader},               //  63
                new DbDataMap<OracleDataReader>{ SqlType = "BINARY_DOUBLE",  ClrType = typeof(double), Accessor =_doubleReader},            //  64
                new DbDataMap<OracleDataReader>{ SqlType = "INTERVAL YEAR TO MONTH",  ClrType = typeof(long), Accessor =_intervalYMReader},  //  65
                new DbDataMap<OracleDataReader>{ SqlType = "INTERVAL DAY TO SECOND",  ClrType = typeof(TimeSpan), Accessor =_intervalDSReader},//  66
                new DbDataMap<OracleDataReader>{ SqlType = "TIMESTAMP WITH TIME ZONE",  ClrType = typeof(DateTime), Accessor =_timestampTZReader},  //  67
                new DbDataMap<OracleDataReader>{ SqlType = "TIMESTAMP WITH LOCAL TIME ZONE",  ClrType = typeof(DateTime), Accessor =_timestampLTZReader},  //  68
            }.ToDictionary(m => m.SqlType, StringComparer.InvariantCultureIgnoreCase);

            // Schema strings such as "TIMESTAMP(6) WITH TIME ZONE" or "INTERVAL DAY(2) TO
            // SECOND(6)" embed precision, so they would miss the exact-match dictionary; these
            // prefixes catch them.
            _schemaFuzzyMatchList = new List<DbDataMap<OracleDataReader>>()
            {
                new DbDataMap<OracleDataReader>{ SqlType = "INTERVAL YEAR(", ClrType = typeof(long)},                  
                new DbDataMap<OracleDataReader>{ SqlType = "INTERVAL DAY(", ClrType = typeof(TimeSpan)},      
                new DbDataMap<OracleDataReader>{ SqlType = "TIMESTAMP(", ClrType = typeof(DateTime)}, 
            };
        }


        /// <summary>
        /// Takes a type name as reported by schema metadata; a null argument throws from the
        /// StartsWith call.
        /// </summary>
        internal static DbDataMap<OracleDataReader> FindMappingForShemaType(string sqlDataType)
        {
            // Example: "TIMESTAMP(6) WITH LOCAL TIME ZONE" starts with "TIMESTAMP(" and returns
            // the DateTime prefix entry. Plain "TIMESTAMP" has no parenthesis, so it passes every
            // prefix and is resolved by FindMapping. The first matching prefix in list order wins.
            var fuzzyMatchSql = _schemaFuzzyMatchList.FirstOrDefault(m => sqlDataType.StartsWith(m.SqlType, StringComparison.InvariantCultureIgnoreCase));
            if (fuzzyMatchSql != null)
                return fuzzyMatchSql;

            return FindMapping(sqlDataType);
        }


        /// <summary>
        /// Exact, case-insensitive lookup; a null name throws ArgumentNullException from
        /// TryGetValue.
        /// </summary>
        public static DbDataMap<OracleDataReader> FindMapping(string sqlDataType)
        {
            if (_mappings.TryGetValue(sqlDataType, out var m))
                return m;
            // Unknown names such as "XMLTYPE" get a fresh fallback on each call. The fallback
            // reports object and reads through GetValue, and it still maps NULL to DBNull.
            return new DbDataMap<OracleDataReader>()
            {
                SqlType = "object",
                ClrType = typeof(object),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetValue(i)
            };
        }
    }
}
