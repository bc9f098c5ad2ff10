/*
 * Wraps a data reader so that columns reported as byte are exposed as bool. GetFieldType reports
 * bool for those columns, and GetValue turns 1 into true, 0 into false and any other byte into
 * DBNull. The column types are read once in the constructor and kept for the wrapper's lifetime.
 * Only GetValue and GetValues convert: every typed getter throws, and the name indexer, schema and
 * metadata calls pass straight through to the wrapped reader.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;

internal class ReaderConverter : DbDataReader, IDataReader
{
    /// <summary>
    /// Dispose assigns null to this field, which a readonly field would not allow.
    /// </summary>
    private IDataReader _origin; // do not mark as readonly here.
    private readonly Type[] _convertedTypes;
    private readonly bool[] _boolColumns;
    /// <summary>
    /// Boxed byte constants. Equals on a boxed byte matches only another byte of the same value,
    /// for example (byte)1 but not the int 1.
    /// </summary>
    private readonly object _booleanTrueConstant = (byte)1;
    private readonly object _booleanFalseConstant = (byte)0;
    private readonly Type _booleanType = typeof(byte);


    public ReaderConverter(IDataReader origin)
    {
        _origin = origin;
        var fieldCount = origin.FieldCount;
        _boolColumns = new bool[fieldCount];
        _convertedTypes = new Type[fieldCount];
        for (var i = 0; i < fieldCount; i++)
        {
            var type = origin.GetFieldType(i);
            _boolColumns[i] = type == _booleanType;
            _convertedTypes[i] = type == _booleanType ? typeof(bool) : type;
        }
    }

    /// <summary>
    /// The ordinal indexer converts through GetValue, while the name indexer below returns the raw
    /// value.
    /// </summary>
    public override object this[int i] => GetValue(i);

    public override object this[string name] => _origin[name];

    public override int Depth => _origin.Depth;

    public override bool IsClosed => _origin.IsClosed;

    public override int RecordsAffected => _origin.RecordsAffected;

    public override int FieldCount => _origin.FieldCount;

    /// <summary>
    /// 始终返回 true。
    /// </summary>
    public override bool HasRows => true;

    public override void Close() => _origin.Close();

    protected override void Dispose(bool disposing)
    {
        _origin.Close();
        _origin = null!;
    }

    /// <summary>
    /// One shared exception instance is thrown by every typed getter.
    /// </summary>
    private static readonly AnalysisServiceException _useGetValueException =
        new("DataReader method not supported. Use GetValue and GetValues instead.")
        {
            ErrorCode = ErrorCode.AnalysisModelProvider_UnableToConvertDataReader
        };

    public override bool GetBoolean(int i) => throw _useGetValueException;

    public override byte GetByte(int i) => throw _useGetValueException;

    public override long GetBytes(int i, long fieldOffset, byte[]? buffer, int bufferoffset, int length) => throw _useGetValueException;

    public override char GetChar(int i) => throw _useGetValueException;

    public override long GetChars(int i, long fieldoffset, char[]? buffer, int bufferoffset, int length) => throw _useGetValueException;

    public override DateTime GetDateTime(int i) => throw _useGetValueException;

    public override decimal GetDecimal(int i) => throw _useGetValueException;

    public override double GetDouble(int i) => throw _useGetValueException;

    public override float GetFloat(int i) => throw _useGetValueException;

    public override Guid GetGuid(int i) => throw _useGetValueException;

    public override short GetInt16(int i) => throw _useGetValueException;

    public override int GetInt32(int i) => throw _useGetValueException;

    public override long GetInt64(int i) => throw _useGetValueException;

    public override string GetString(int i) => throw _useGetValueException;

    public override string GetName(int i) => _origin.GetName(i);

    public override int GetOrdinal(string name) => _origin.GetOrdinal(name);

    public override DataTable GetSchemaTable() => _origin.GetSchemaTable();

    public override string GetDataTypeName(int i) => _origin.GetDataTypeName(i);

    public override Type GetFieldType(int i) => _convertedTypes[i];

    public override object GetValue(int i)
    {
        var value = _origin[i];
        // DBNull is returned unchanged for every column, before any conversion.
        if (IsDBNull(i))
        {
            return DBNull.Value;
        }

        // Values in non-byte columns pass through unchanged.
        if (!_boolColumns[i])
        {
            return value;
        }

        if (value.Equals(_booleanTrueConstant))
        {
            return true;
        }

        if (value.Equals(_booleanFalseConstant))
        {
            return false;
        }

        // A byte other than 0 or 1, for example 2, has no bool meaning and comes back as DBNull.
        return DBNull.Value;
    }

    public override int GetValues(object[] values)
    {
        // Loops over the wrapped reader's FieldCount, so the array must be at least that long. The
        // method returns 0, not the number of values copied.
        for (var i = 0; i < _origin.FieldCount; i++)
        {
            values[i] = GetValue(i);
        }

        return 0;
    }

    /// <summary>
    /// 是否為 DBNull
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public override bool IsDBNull(int i) => _origin.IsDBNull(i);

    /// <summary>
    /// 获取下一个结果集
    /// </summary>
    /// <returns></returns>
    public override bool NextResult() => _origin.NextResult();

    public override bool Read() => _origin.Read();

    /// <summary>
    /// Enumeration is refused; rows are read with Read and GetValue instead.
    /// </summary>
    public override IEnumerator GetEnumerator() => 
        throw new AnalysisServiceException("DataReader method GetEnumerator not supported.")
        {
            ErrorCode = ErrorCode.AnalysisModelProvider_DataReaderEnumeratorNotSupported
        };
}
