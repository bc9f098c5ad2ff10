/*
 * Wraps another IDataReader and hides rows in which every column listed by index is DB null. All
 * value and metadata calls are forwarded to the wrapped reader's current row. Read advances the
 * inner reader until a row passes and counts passing rows in ReadRows. Once that count exceeds a
 * positive limit, Read throws the ExceedMaxAggregatePoint exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine
{
    public class MemoryFilterDataReader : IDataReader
    {
        private readonly IDataReader _origin;
        /// <summary>
        /// These are column ordinals of the wrapped reader; a row is kept when at least one of them
        /// is non-null. With an empty list, All returns true for every row, so no row is ever
        /// returned.
        /// </summary>
        private readonly List<int> _filterIndexesList;
        /// <summary>
        /// Zero or a negative value turns the row limit off.
        /// </summary>
        private readonly long _maxQueryDataRow;

        public long ReadRows => _readRows;

        private long _readRows = 0;

        public MemoryFilterDataReader(IDataReader origin, List<int> list, long maxQueryDataRow)
        {
            this._origin = origin;
            this._filterIndexesList = list;
            _maxQueryDataRow = maxQueryDataRow;
        }

        public object this[int i] => _origin[i];

        public object this[string name] => _origin[name];

        public int Depth => _origin.Depth;

        public bool IsClosed => _origin.IsClosed;

        public int RecordsAffected => _origin.RecordsAffected;

        public int FieldCount => _origin.FieldCount;

        /// <summary>
        /// Close reaches the inner reader, but Dispose below does nothing, so disposing this
        /// wrapper leaves the inner reader open unless Close is called.
        /// </summary>
        public void Close() => _origin.Close();

        public void Dispose()
        {
        }

        public bool GetBoolean(int i) => _origin.GetBoolean(i);
        
        public byte GetByte(int i) => _origin.GetByte(i);
        
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) => _origin.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        
        public char GetChar(int i) => _origin.GetChar(i);
        
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) => _origin.GetChars(i, fieldoffset, buffer, bufferoffset, length);

        public IDataReader GetData(int i) => _origin.GetData(i);
        
        public string GetDataTypeName(int i) => _origin.GetDataTypeName(i);
        
        public DateTime GetDateTime(int i) => _origin.GetDateTime(i);
        
        public decimal GetDecimal(int i) => _origin.GetDecimal(i);
        
        public double GetDouble(int i) => _origin.GetDouble(i);

        public Type GetFieldType(int i) => _origin.GetFieldType(i);
        
        public float GetFloat(int i) => _origin.GetFloat(i);
        
        public Guid GetGuid(int i) => _origin.GetGuid(i);
        
        public short GetInt16(int i) => _origin.GetInt16(i);
        
        public int GetInt32(int i) => _origin.GetInt32(i);
        
        public long GetInt64(int i) => _origin.GetInt64(i);
        
        public string GetName(int i) => _origin.GetName(i);
        
        public int GetOrdinal(string name) => _origin.GetOrdinal(name);

        /// <summary>
        /// Throws on every call, so a consumer that needs a schema table cannot read through this
        /// wrapper.
        /// </summary>
        public DataTable GetSchemaTable() => throw new NotImplementedException("The schema can not be computed.");
        
        public string GetString(int i) => _origin.GetString(i);
        
        public object GetValue(int i) => _origin.GetValue(i);
        
        public int GetValues(object[] values) => _origin.GetValues(values);
        
        public bool IsDBNull(int i) => _origin.IsDBNull(i);
        
        /// <summary>
        /// Moving the inner reader to its next result set does not reset ReadRows, so the row limit
        /// counts across result sets.
        /// </summary>
        public bool NextResult() => _origin.NextResult();

        public bool Read()
        {
            while (_origin.Read())
            {
                var notMatch = _filterIndexesList.All(i => IsDBNull(i));
                if (notMatch)
                {
                    continue;
                }

                _readRows++;

                // The count is raised before the check, so with a limit of 100 the 100th matching
                // row is returned and the 101st throws. Rows skipped for being null never count.
                if (_maxQueryDataRow > 0 && _readRows > _maxQueryDataRow)
                {
                    throw Exceptions.ExceedMaxAggregatePoint(_maxQueryDataRow);
                }

                return true;
            }

            return false;
        }
    }
}
