/*
 * Serves rows already held in memory as a forward-only DbDataReader. Column names and types are
 * fixed at construction and sorted by ordinal. Rows are object arrays walked through a single
 * enumerator, and each getter reads the array at that enumerator's current position and casts the
 * value to the requested type. Read moves the enumerator, so getters are only meaningful after
 * Read has returned true.
 */
using GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Impl
{
    /// <summary>
    /// DbDataReader for MongoDB
    /// </summary>
    internal class MongoDBDataReaderImpl : DbDataReader
    {
        #region Members

        /// <summary>
        /// Name and type of each column in ordinal order; an index here matches the same position
        /// in every row array.
        /// </summary>
        private readonly IList<(string Name, Type Type)> _columns;
        private readonly IEnumerable<object[]> _rows;
        /// <summary>
        /// A single cursor shared by Read and all getters; it is created once, so the reader cannot
        /// be rewound.
        /// </summary>
        private readonly IEnumerator<object[]> _iter;
        #endregion

        /// <summary>
        /// Default Constructor
        /// </summary>
        protected MongoDBDataReaderImpl() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="columns"> DataTable columns information </param>
        /// <param name="rows"> DataTable rows information </param>
        public MongoDBDataReaderImpl(IEnumerable<DataColumnModel> columns, IEnumerable<object[]> rows)
        {
            // Example: a column with ColumnName "a_b" and Caption "Total" is reported as "Total";
            // if the caption is empty, the name stays "a_b".
            _columns = columns.OrderBy(c => c.Ordinal).Select(c => (string.IsNullOrEmpty(c.Caption) ? c.ColumnName : c.Caption, c.DataType)).ToList();
            _rows = rows;
            _iter = this._rows.GetEnumerator();
        }

        public override object this[int ordinal] => this._iter.Current[ordinal];
        /// <summary>
        /// Name lookup goes through GetOrdinal, so it ignores case.
        /// </summary>
        public override object this[string name] => this._iter.Current[GetOrdinal(name)];
        public override int Depth => this._iter.Current.Length;
        public override int FieldCount => this._columns.Count();
        /// <summary>
        /// HasRows and RecordsAffected enumerate the row sequence itself, apart from the cursor
        /// used by Read.
        /// </summary>
        public override bool HasRows => this._rows.Any();
        public override bool IsClosed => false;
        public override int RecordsAffected => this._rows.Count();

        public override bool GetBoolean(int ordinal)
        {
            return (bool)_iter.Current[ordinal];
        }

        public override byte GetByte(int ordinal)
        {
            return (byte)_iter.Current[ordinal];
        }

        /// <summary>
        /// With a null buffer, returns the field's full length for sizing a buffer. Otherwise
        /// copies at most length bytes starting at dataOffset. E.g. a 10-byte field read at offset
        /// 8 with length 4 copies 2 bytes and returns 2, and an offset past the end returns 0.
        /// </summary>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])_iter.Current[ordinal];
            if (buffer == null)
                return data.Length;
            var count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            if (count > 0)
                Array.Copy(data, dataOffset, buffer, bufferOffset, count);
            // Returns the number of bytes actually copied from the field.
            return count;
        }

        public override char GetChar(int ordinal)
        {
            return (char)_iter.Current[ordinal];
        }

        /// <summary>
        /// Uses the same sizing and clamping rules as GetBytes, applied to a char array field.
        /// </summary>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            var data = (char[])_iter.Current[ordinal];
            if (buffer == null)
                return data.Length;
            var count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            if (count > 0)
                Array.Copy(data, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override string GetDataTypeName(int ordinal)
        {
            return _columns[ordinal].Type.Name;
        }

        public override DateTime GetDateTime(int ordinal)
        {
            return (DateTime)_iter.Current[ordinal];
        }

        public override decimal GetDecimal(int ordinal)
        {
            return (decimal)_iter.Current[ordinal];
        }

        public override double GetDouble(int ordinal)
        {
            return (double)_iter.Current[ordinal];
        }

        /// <summary>
        /// Enumerates the row arrays from the start, independent of the Read cursor.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        public override Type GetFieldType(int ordinal)
        {
            return _columns[ordinal].Type;
        }

        public override float GetFloat(int ordinal)
        {
            return (float)_iter.Current[ordinal];
        }

        /// <summary>
        /// Expects the value to be stored as a string in the row and parses it into a Guid.
        /// </summary>
        public override Guid GetGuid(int ordinal)
        {
            return new Guid((string)_iter.Current[ordinal]);
        }

        public override short GetInt16(int ordinal)
        {
            return (short)_iter.Current[ordinal];
        }

        public override int GetInt32(int ordinal)
        {
            return (int)_iter.Current[ordinal];
        }

        public override long GetInt64(int ordinal)
        {
            return (long)_iter.Current[ordinal];
        }

        public override string GetName(int ordinal)
        {
            return _columns[ordinal].Name;
        }


        /// <summary>
        /// Linear, case-insensitive search: the first matching column wins, and -1 is returned when
        /// none matches.
        /// </summary>
        public override int GetOrdinal(string name)
        {
            for (var i = 0; i < _columns.Count; i++)
            {
                if (string.Equals(_columns[i].Name, name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public override string GetString(int ordinal)
        {
            return (string)_iter.Current[ordinal];
        }

        public override object GetValue(int ordinal)
        {
            return _iter.Current[ordinal];
        }

        /// <summary>
        /// Copies the whole current row into values from index 0, so values must be at least as
        /// long as the row; returns the row length.
        /// </summary>
        public override int GetValues(object[] values)
        {
            _iter.Current.CopyTo(values, 0);
            return _iter.Current.Count();
        }

        /// <summary>
        /// Treats both a plain null and the BSON null value as database null.
        /// </summary>
        public override bool IsDBNull(int ordinal)
        {
            var value = _iter.Current[ordinal];
            return value == null || global::MongoDB.Bson.BsonNull.Value.Equals(value);
        }

        /// <summary>
        /// Advances to the next row of the same sequence rather than to another result set.
        /// </summary>
        public override bool NextResult()
        {
            return this.Read();
        }
        public override bool Read()
        {
            return _iter.MoveNext();
        }
    }
}
