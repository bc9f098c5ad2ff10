/*
 * Maps declared SQLite column type names to a CLR type and an accessor that reads one cell from a
 * SQLiteDataReader. The static constructor fills a single case-insensitive dictionary once per
 * process, and FindMapping looks up a trimmed type name in it. An unknown name falls back to an
 * object mapping that reads the cell as bytes. Each accessor checks IsDBNull first, so a null cell
 * comes back as DBNull.Value and never reaches the typed getter.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.SQLite;

namespace GrapeCity.Enterprise.Data.DataSource.SQLite.Internal
{
    /// <summary>
    /// Lookup is an exact match on the whole trimmed name, not a substring match. For example "int"
    /// and "INT" both hit the int entry, but "unsigned int" or "varchar(50)" finds no entry and
    /// gets the object fallback. Note that "INTEGER" reads as long while "int" reads as int.
    /// </summary>
    internal class SqliteDataTypeMappings
    {

        //http://www.sqlite.org/datatype3.html
        //Section 2.0. Column Datatypes
        static Dictionary<string, DbDataMap<SQLiteDataReader>> _mappings;
        /// <summary>
        /// Typed as object so that, in each accessor's conditional expression, both branches yield
        /// object, whether the other branch returns bool, long, string or a byte array.
        /// </summary>
        static object _null = DBNull.Value;
        /// <summary>
        /// Reads a whole cell through GetStream and copies it into a fresh byte array. The
        /// blob-like names and the fallback mapping use it, so a large value is fully buffered in
        /// memory before it is returned.
        /// </summary>
        static DataAccessor<SQLiteDataReader> _streamReader = new DataAccessor<SQLiteDataReader>((SQLiteDataReader reader, int index) =>
        {
            // Both the column stream and the memory stream are disposed when the copy ends,
            // including when it throws.
            using (var bs = reader.GetStream(index))
            using (var ms = new System.IO.MemoryStream())
            {
                bs.CopyTo(ms);
                return ms.ToArray();
            }
        });

        static SqliteDataTypeMappings()
        {


            // Built as a list and then keyed by SqlType with InvariantCultureIgnoreCase, so
            // "TEXT", "text" and "Text" share one entry. Adding a name that equals an existing one
            // under that comparer, such as a second "bool", makes ToDictionary throw, and the type
            // then fails to initialise. Several names share one CLR type: "INTEGER" and "int64"
            // read as long, and all five date names read through GetDateTime as DateTime.
            _mappings = new List<DbDataMap<SQLiteDataReader>>() { 
                //BOOLEAN
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "bool", ClrType = typeof(bool), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i) },

              //INTEGER
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "tinyint", ClrType = typeof(byte), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetByte(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "smallint", ClrType = typeof(short), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt16(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "int16", ClrType = typeof(short), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt16(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "int", ClrType = typeof(int), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "int32", ClrType = typeof(int), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "INTEGER", ClrType = typeof(long), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt64(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "int64", ClrType = typeof(long), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt64(i) },

              //REAL
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "REAL", ClrType = typeof(double), Accessor = (r, i) =>  r.IsDBNull(i) ? _null : r.GetDouble(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "NUMERIC", ClrType = typeof(decimal), Accessor = (r, i) =>  r.IsDBNull(i) ? _null : r.GetDecimal(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "decimal", ClrType = typeof(decimal), Accessor = (r, i) =>  r.IsDBNull(i) ? _null : r.GetDecimal(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "money", ClrType = typeof(decimal), Accessor = (r, i) =>  r.IsDBNull(i) ? _null : r.GetDecimal(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "currency", ClrType = typeof(decimal), Accessor = (r, i) =>  r.IsDBNull(i) ? _null : r.GetDecimal(i) },

              //DATETIME
                new DbDataMap<SQLiteDataReader>(){ SqlType = "date", ClrType = typeof(DateTime), Accessor = (r, i) =>r.IsDBNull(i) ? _null : r.GetDateTime(i) },
                new DbDataMap<SQLiteDataReader>(){ SqlType = "time", ClrType = typeof(DateTime), Accessor = (r, i) =>r.IsDBNull(i) ? _null : r.GetDateTime(i) },
                new DbDataMap<SQLiteDataReader>(){ SqlType = "datetime", ClrType = typeof(DateTime), Accessor = (r, i) =>r.IsDBNull(i) ? _null : r.GetDateTime(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "smalldate", ClrType = typeof(DateTime), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "datetimeoffset", ClrType = typeof(DateTime), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i) },

              //TEXT
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "TEXT", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "ntext", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "char", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "nchar", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "varchar", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "nvarchar", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "string", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },

              //BLOB
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "BLOB", ClrType = typeof(byte[]), Accessor = (r, i) => r.IsDBNull(i) ? _null : _streamReader(r,i) },
                     new DbDataMap<SQLiteDataReader>(){ SqlType = "binary", ClrType = typeof(byte[]), Accessor = (r, i) => r.IsDBNull(i) ? _null : _streamReader(r,i) },
                     new DbDataMap<SQLiteDataReader>(){ SqlType = "varbinary", ClrType = typeof(byte[]), Accessor = (r, i) => r.IsDBNull(i) ? _null : _streamReader(r,i) },
                     new DbDataMap<SQLiteDataReader>(){ SqlType = "image", ClrType = typeof(byte[]), Accessor = (r, i) => r.IsDBNull(i) ? _null : _streamReader(r,i) },
                     new DbDataMap<SQLiteDataReader>(){ SqlType = "general", ClrType = typeof(byte[]), Accessor = (r, i) => r.IsDBNull(i) ? _null : _streamReader(r,i) },

                      //OTHER
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "guid", ClrType = typeof(Guid), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetGuid(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "boolean", ClrType = typeof(bool), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i) },
                 new DbDataMap<SQLiteDataReader>(){ SqlType = "double", ClrType = typeof(double), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i) }
                }
                .ToDictionary(m => m.SqlType, System.StringComparer.InvariantCultureIgnoreCase);
            

        }

        /// <summary>
        /// Calls Trim on the argument, so a null type name throws. Surrounding whitespace is
        /// ignored, so " REAL " still finds the double mapping.
        /// </summary>
        public static DbDataMap<SQLiteDataReader> FindMapping(string sqlDataType)
        {
            // An unknown name gets a newly built object mapping on each call rather than a cached
            // one. Its accessor reads every non-null cell as a byte array through the stream
            // reader.
            return _mappings.TryGetValue(sqlDataType.Trim(), out var map) ? map :
                new DbDataMap<SQLiteDataReader>()
                { SqlType = "object", ClrType = typeof(object), Accessor =(r, i) => r.IsDBNull(i) ? _null : _streamReader(r, i) };
        }
    }
}
