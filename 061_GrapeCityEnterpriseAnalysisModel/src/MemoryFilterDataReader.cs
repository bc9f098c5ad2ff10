/*
 * Wraps another data reader and, while reading, drops every row in which all of a given set of
 * column ordinals are DBNull, counting the rows it does return. Column values, metadata, Close,
 * Dispose and NextResult pass straight through to the wrapped reader, while GetSchemaTable throws.
 * When the count of returned rows exceeds a positive limit, Read throws instead of returning the
 * next row.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 内存剔除数据
    /// </summary>
    public class MemoryFilterDataReader : IDataReader
    {
        /// <summary>
        /// list holds column ordinals of the wrapped reader. A maxQueryDataRow of zero or less
        /// turns the row limit off.
        /// </summary>
        public MemoryFilterDataReader(IDataReader origin, List<int> list, long maxQueryDataRow)
        {
            _origin = origin;
            _filterIndexesList = list;
            _maxQueryDataRow = maxQueryDataRow;
        }

        public object this[int i] => _origin[i];

        public object this[string name] => _origin[name];

        public int Depth => _origin.Depth;

        public bool IsClosed => _origin.IsClosed;

        public int RecordsAffected => _origin.RecordsAffected;

        public int FieldCount => _origin.FieldCount;

        /// <summary>
        /// Counts only rows that passed the empty-row filter, including the row that triggered the
        /// limit exception.
        /// </summary>
        public long ReadRows => _readRows;

        public void Close()
        {
            _origin.Close();
        }

        public void Dispose()
        {
            _origin?.Dispose();
        }

        public bool GetBoolean(int i)
        {
            return _origin.GetBoolean(i);
        }

        public byte GetByte(int i)
        {
            return _origin.GetByte(i);
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            return _origin.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
        }

        public char GetChar(int i)
        {
            return _origin.GetChar(i);
        }

        public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            return _origin.GetChars(i, fieldOffset, buffer, bufferOffset, length);
        }

        public IDataReader GetData(int i)
        {
            return _origin.GetData(i);
        }

        public string GetDataTypeName(int i)
        {
            return _origin.GetDataTypeName(i);
        }

        public DateTime GetDateTime(int i)
        {
            return _origin.GetDateTime(i);
        }

        public decimal GetDecimal(int i)
        {
            return _origin.GetDecimal(i);
        }

        public double GetDouble(int i)
        {
            return _origin.GetDouble(i);
        }

        public Type GetFieldType(int i)
        {
            return _origin.GetFieldType(i);
        }

        public float GetFloat(int i)
        {
            return _origin.GetFloat(i);
        }

        public Guid GetGuid(int i)
        {
            return _origin.GetGuid(i);
        }

        public short GetInt16(int i)
        {
            return _origin.GetInt16(i);
        }

        public int GetInt32(int i)
        {
            return _origin.GetInt32(i);
        }

        public long GetInt64(int i)
        {
            return _origin.GetInt64(i);
        }

        public string GetName(int i)
        {
            return _origin.GetName(i);
        }

        public int GetOrdinal(string name)
        {
            return _origin.GetOrdinal(name);
        }

        /// <summary>
        /// Throws instead of forwarding, so callers cannot get a schema from this reader.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            throw new NotImplementedException("The schema can not be computed.");
        }

        public string GetString(int i)
        {
            return _origin.GetString(i);
        }

        public object GetValue(int i)
        {
            return _origin.GetValue(i);
        }

        public int GetValues(object[] values)
        {
            return _origin.GetValues(values);
        }

        public bool IsDBNull(int i)
        {
            return _origin.IsDBNull(i);
        }

        /// <summary>
        /// Moves the wrapped reader to its next result set without resetting the row count, so the
        /// limit applies across all result sets combined.
        /// </summary>
        public bool NextResult()
        {
            return _origin.NextResult();
        }

        public bool Read()
        {
            // Loops past skipped rows, so one Read call may advance the wrapped reader many times.
            // For ordinals [0, 2], a row with column 0 null and column 2 holding 5 is kept; only a
            // row that is null in both is skipped.
            while (_origin.Read())
            {
                // With no indexes no row is skipped.
                var check = _filterIndexesList.Count > 0 && _filterIndexesList.All(i => IsDBNull(i));
                if (check)
                {
                    continue;
                }
                _readRows++;
                // The check follows the increment, so with a limit of 100 the first 100 kept rows
                // are returned and the 101st throws; skipped rows never count.
                if (_maxQueryDataRow > 0 && _readRows > _maxQueryDataRow)
                {
                    throw Exceptions.ExceedMaxAggregatePoint(_maxQueryDataRow);
                }
                return true;
            }

            return false;
        }

        private readonly IDataReader _origin;

        private readonly List<int> _filterIndexesList; //没有任何值的行

        /// <summary>
        /// Incremented before the limit check and never reset.
        /// </summary>
        private long _readRows;   //读取多少行

        private readonly long _maxQueryDataRow; //最大查询数
    }
}
