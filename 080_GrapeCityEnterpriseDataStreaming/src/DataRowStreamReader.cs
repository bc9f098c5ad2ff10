using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.Streaming
{
    /// <summary>
    /// A class that read <see cref="DataRow"/> from the binary data stream.
    /// </summary>
    public class DataRowStreamReader : DbDataReader
    {
        /// <summary>
        /// The format uses control bytes: 29 brackets the schema section, 30 starts a column or
        /// row, 10 ends a column, a row or a whole section, 31 marks a present value and 0 marks a
        /// null value.
        /// </summary>
        private BinaryReader _reader;
        private DataRowStreamReaderFieldCollection _fieldCollection;
        private object[] _currentRow;
        private byte _b;
        private int _c;
        private bool _endReached;
        private bool _hasRows;
        private bool _isClosed;

        public event Action OnClosed;

        /// <summary>
        /// Create a DataRowStreamReader to read data from a stream.
        /// </summary>
        /// <param name="stream">The input stream.</param>
        /// <param name="encoding">The character encoding to use.</param>
        /// <param name="closeBaseStream">True if the underlying stream should be closed along with the reader. False if leave the stream open. Default is true.</param>
        /// <exception cref="InvalidOperationException">The input stream is invalid.</exception>
        public DataRowStreamReader(Stream stream, Encoding encoding, bool closeBaseStream = true)
        {
            if (!stream.CanRead)
            {
                throw new InvalidOperationException("Stream can not be read.");
            }
            _fieldCollection = new DataRowStreamReaderFieldCollection();
            // BinaryReader's leaveOpen flag is the inverse of closeBaseStream, so the default of
            // true hands the stream over to the reader to close.
            _reader = new BinaryReader(stream, encoding, !closeBaseStream);
            // The schema is read eagerly, so a malformed header throws from the constructor, and
            // FieldCount and HasRows are valid before the first Read.
            ReadHeader();
        }

        /// <summary>
        /// Reads the schema section, then the first byte of the row section. The row section is
        /// left positioned just after the first row's start byte, which is what ReadRow expects.
        /// </summary>
        private void ReadHeader()
        {
            //read schema section
            _b = _reader.ReadByte();
            CheckControlByte(29, _b);
            while (true)
            {
                _b = _reader.ReadByte();
                if (_b == 30)
                {
                    // Each column carries a type code, a name and an assembly-qualified name, in
                    // the order the writer emits them.
                    Type typeFromByte = BinaryDataTypes.GetClrType(_reader.ReadByte());
                    string colName = _reader.ReadString();
                    string aqname = _reader.ReadString();
                    // Add keys the name lookup case-insensitively, so two columns whose names
                    // differ only in case make Add throw on the duplicate key.
                    _fieldCollection.Add(colName, typeFromByte);

                    // Object columns take their real type from the assembly-qualified name when it
                    // resolves locally. When it doesn't resolve, the column is flagged unknown and
                    // its values are later deserialized as plain JSON.
                    if (typeFromByte == typeof(object))
                    {
                        //If the field is an object, the type is pre-defined in FieldCollection. Give it a new type of the assembly is found.
                        Type typeFromAqName = Type.GetType(aqname, false);
                        if (typeFromAqName == null)
                        {
                            _fieldCollection[colName].DataType = typeof(object);
                            _fieldCollection[colName].DataTypeName = aqname;
                            _fieldCollection[colName].BinaryDataType = BinaryDataType.Object;
                            _fieldCollection[colName].IsUnknownType = true;
                        }
                        else
                        {
                            _fieldCollection[colName].DataType = typeFromAqName;
                            _fieldCollection[colName].DataTypeName = typeFromAqName.AssemblyQualifiedName;
                            _fieldCollection[colName].BinaryDataType = BinaryDataType.Object;
                            _fieldCollection[colName].IsUnknownType = false;
                        }
                    }
                    else if (typeFromByte == typeof(System.Collections.BitArray))
                    {
                        _fieldCollection[colName].DataType = typeof(string);
                        _fieldCollection[colName].DataTypeName = typeof(string).AssemblyQualifiedName;
                        _fieldCollection[colName].BinaryDataType = BinaryDataType.String;
                        _fieldCollection[colName].IsUnknownType = false;
                    }

                    _b = _reader.ReadByte();
                    CheckControlByte(10, _b);
                }
                else if (_b == 10)
                {
                    break;
                }
                else
                {
                    throw new InvalidOperationException($"Unexpected byte in stream. Expecting {((byte)30).ToString("X4")}(ColumnStart) or {((byte)10).ToString("X4")}(AllColumnsRead).");
                }
            }

            // The schema must be closed by a second 29 byte before any row data.
            _b = _reader.ReadByte();
            CheckControlByte(29, _b);

            //read row section
            _b = _reader.ReadByte();
            // A 10 byte right after the schema means there are no rows. Otherwise a 30 byte must
            // open the first row.
            if (_b == 10)
            {
                _endReached = true;
                _hasRows = false;
                _currentRow = null;
            }
            else
            {
                CheckControlByte(30, _b);
                _endReached = false;
                _hasRows = true;
            }

            //initialize _currentRow
            _currentRow = new object[_fieldCollection.Count];
        }

        /// <summary>
        /// Fills _currentRow with one value per schema column, then consumes the row's trailing 10
        /// byte and peeks the next start byte. It returns false only once the end marker was
        /// already seen on a previous call, so the last row is still returned as true.
        /// </summary>
        private bool ReadRow()
        {
            if (_endReached)
            {
                //set value to empty when end of data reached
                _currentRow = null;
                return false; // end of reader, no more rows
            }

            int colIndex = 0;
            // Each row gets a fresh array, so arrays handed out through GetEnumerator are not
            // overwritten by the next Read.
            _currentRow = new object[_fieldCollection.Count];
            for (colIndex = 0; colIndex < _fieldCollection.Count; colIndex++)
            {
                _currentRow[colIndex] = ReadValue(_fieldCollection[colIndex].DataType, _fieldCollection[colIndex].IsUnknownType, _fieldCollection[colIndex].BinaryDataType);
            }

            _b = _reader.ReadByte();
            CheckControlByte(10, _b);
            // Read() returns -1 at end of stream where ReadByte would throw, and this turns it
            // into an explicit EndOfStreamException. A stream that is cut off after a row's 10
            // byte therefore still fails, rather than being taken for the end of the data.
            _c = _reader.Read();
            if (_c == -1)
            {
                throw new EndOfStreamException();
            }
            _b = (byte)_c;
            if (_b == 10)
            {
                _endReached = true;
            }
            else if (_b == 30)
            {
                //do nothing
            }
            else
            {
                throw new InvalidOperationException($"Unexpected byte in stream. Expecting {((byte)30).ToString("X4")}(RowStart) or {((byte)10).ToString("X4")}(AllRowsRead).");
            }

            return true;
        }

        /// <summary>
        /// Each value starts with a marker: 31 means a payload follows and 0 means DBNull. The
        /// payload layout per type must match WriteValue in DataRowStreamWriter exactly.
        /// </summary>
        private object ReadValue(Type dataType, bool isUnknownType, BinaryDataType binaryDataType)
        {
            // check null
            byte b = _reader.ReadByte();
            if (b == 31)
            {
                switch (binaryDataType)
                {
                    case BinaryDataType.Boolean: return _reader.ReadBoolean();
                    case BinaryDataType.Byte: return _reader.ReadByte();
                    case BinaryDataType.Bytes:
                        {
                            var length = _reader.ReadInt32();
                            return _reader.ReadBytes(length);
                        }
                    case BinaryDataType.Char: return _reader.ReadChar();
                    case BinaryDataType.Chars:
                        {
                            var length = _reader.ReadInt32();
                            return _reader.ReadChars(length);
                        }
                    case BinaryDataType.Decimal: return _reader.ReadDecimal();
                    case BinaryDataType.Double: return _reader.ReadDouble();
                    case BinaryDataType.Int16: return _reader.ReadInt16();
                    case BinaryDataType.Int32: return _reader.ReadInt32();
                    case BinaryDataType.Int64: return _reader.ReadInt64();
                    case BinaryDataType.SByte: return _reader.ReadSByte();
                    case BinaryDataType.Single: return _reader.ReadSingle();
                    case BinaryDataType.String: return _reader.ReadString();
                    case BinaryDataType.UInt16: return _reader.ReadUInt16();
                    case BinaryDataType.UInt32: return _reader.ReadUInt32();
                    case BinaryDataType.UInt64: return _reader.ReadUInt64();
                    // DateTime is rebuilt from ticks only, so its Kind comes back as Unspecified
                    // whatever it was when written.
                    case BinaryDataType.DateTime: return new DateTime(_reader.ReadInt64());
                    case BinaryDataType.BitArray: return _reader.ReadString();
                    case BinaryDataType.Object:
                        var json = _reader.ReadString();
                        // Unknown types are deserialized with no target type, which gives
                        // Newtonsoft's generic JSON objects, or primitives for simple values.
                        if (isUnknownType) { return JsonConvert.DeserializeObject<object>(json); }
                        try
                        {
                            return JsonConvert.DeserializeObject(json, dataType);
                        }
                        catch
                        {
                            // A JSON payload that doesn't fit the resolved type becomes this
                            // placeholder string, not an exception. Callers of an object column
                            // can therefore receive a string.
                            return "[Unsupported-Type]";
                        }
                    // Guids are written as their default string form and parsed back from it.
                    case BinaryDataType.Guid: return new Guid(_reader.ReadString());
                    default:
                        throw new InvalidOperationException("Type " + dataType.Name + " not supported.");
                }
            }
            else if (b == 0)
            {
                return DBNull.Value;
            }
            else
            {
                throw new InvalidOperationException($"Unexpected byte in stream. Expecting {((byte)31).ToString("X4")} or {((byte)0).ToString("X4")}.");
            }
        }

        private static void CheckControlByte(byte control, byte byteToCheck)
        {
            if (byteToCheck != control)
            {
                throw new InvalidOperationException("Expecting control byte " + control.ToString("X4"));
            }
        }

        /// <summary>
        /// Get a <see cref="bool"/> value from the cell specified.
        /// </summary>
        /// <param name="ordinal">The 0 based index.</param>
        /// <returns>A Boolean value.</returns>
        public override bool GetBoolean(int ordinal)
        {
            return (bool)Get(ordinal);
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override byte GetByte(int ordinal)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <param name="dataOffset"></param>
        /// <param name="buffer"></param>
        /// <param name="bufferOffset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override char GetChar(int ordinal)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <param name="dataOffset"></param>
        /// <param name="buffer"></param>
        /// <param name="bufferOffset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        /// <summary>
        /// Get a <see cref="DateTime"/> value from the cell specified.
        /// </summary>
        /// <param name="ordinal">The 0 based index.</param>
        /// <returns>A DateTime value.</returns>
        public override DateTime GetDateTime(int ordinal)
        {
            return (DateTime)Get(ordinal);
        }

        /// <summary>
        /// Get a <see cref="double"/> value from the cell specified.
        /// </summary>
        /// <param name="ordinal">The 0 based index.</param>
        /// <returns>A double value.</returns>
        public override double GetDouble(int ordinal)
        {
            return (double)Get(ordinal);
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override float GetFloat(int ordinal)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override Guid GetGuid(int ordinal)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override short GetInt16(int ordinal)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        /// <summary>
        /// Get a <see cref="int"/> value from the cell specified.
        /// </summary>
        /// <param name="ordinal">The 0 based index.</param>
        /// <returns>A int value.</returns>
        public override int GetInt32(int ordinal)
        {
            return (int)Get(ordinal);
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override long GetInt64(int ordinal)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        /// <summary>
        /// Get a <see cref="string"/> value from the cell specified.
        /// </summary>
        /// <param name="ordinal">The 0 based index.</param>
        /// <returns>A string value.</returns>
        public override string GetString(int ordinal)
        {
            return (string)Get(ordinal);
        }

        /// <summary>
        /// Not supported for Data Row Stream.
        /// </summary>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public override decimal GetDecimal(int ordinal)
        {
            throw new NotSupportedException("Please use GetValue method instead.");
        }

        public override int FieldCount { get => _fieldCollection.Count; }

        public override string GetDataTypeName(int ordinal) => _fieldCollection[ordinal].DataTypeName;

        public override string GetName(int ordinal) => _fieldCollection[ordinal].Name;

        public override Type GetFieldType(int ordinal) => _fieldCollection[ordinal].DataType;

        /// <summary>
        /// The lookup is case-insensitive because of the dictionary comparer in the field
        /// collection.
        /// </summary>
        public override int GetOrdinal(string name) => _fieldCollection[name].Index;

        public override bool Read() => ReadRow();

        public override object GetValue(int ordinal) => _currentRow[ordinal];

        /// <summary>
        /// This copies exactly FieldCount values, so values must be at least that long.
        /// </summary>
        public override int GetValues(object[] values)
        {
            Array.Copy(_currentRow, values, _fieldCollection.Count);
            return _fieldCollection.Count;
        }

        public override bool IsDBNull(int ordinal)
        {
            return _currentRow[ordinal] == DBNull.Value;
        }

        /// <summary>
        /// There is only one result set. This only reports whether unread rows remain, and it does
        /// not move to another result.
        /// </summary>
        public override bool NextResult()
        {
            return !_endReached;
        }

        public override System.Collections.IEnumerator GetEnumerator()
            => _currentRow.GetEnumerator();

        public override object this[string name] { get => GetValue(_fieldCollection[name].Index); }

        public override object this[int ordinal] { get => GetValue(ordinal); }

        public override void Close()
        {
            _reader.Close();
            base.Close();
            _isClosed = true;
            OnClosed?.Invoke();
        }

        /// <summary>
        /// OnClosed can fire twice if Close is called and then Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _currentRow = null;
            _reader.Close();
            base.Dispose(disposing);
            _isClosed = true;
            OnClosed?.Invoke();
        }

        public override int Depth => 0;

        public override bool HasRows => _hasRows;

        public override bool IsClosed => _isClosed;

        public override int RecordsAffected => 0;

        /// <summary>
        /// It returns DBNull.Value itself for null cells, so the typed getters that cast the result
        /// throw on nulls.
        /// </summary>
        private object Get(int ordinal)
        {
            if (IsDBNull(ordinal)) { return DBNull.Value; }
            return GetValue(ordinal);
        }
    }

    /// <summary>
    /// Holds the schema in stream order. The list gives ordinal access and the dictionary gives
    /// case-insensitive name access. The writer uses this same collection to pick per-column
    /// encodings, which keeps both sides agreeing on BinaryDataType.
    /// </summary>
    internal class DataRowStreamReaderFieldCollection
    {
        internal class Field
        {
            public string Name;
            public Type DataType;
            public string DataTypeName;
            public int Index;
            internal BinaryDataType BinaryDataType;
            internal bool IsUnknownType;
        }

        private List<Field> _fields = new List<Field>();
        private Dictionary<string, Field> _dict = new Dictionary<string, Field>(StringComparer.InvariantCultureIgnoreCase);

        public void Add(string fieldName, Type dataType)
        {
            _fields.Add(new Field
            {
                DataType = dataType,
                DataTypeName = dataType.FullName,
                Name = fieldName,
                Index = _fields.Count,
                BinaryDataType = BinaryDataTypes.GetBinaryType(dataType),
                IsUnknownType = false,
            });
            UpdateDict();
        }

        /// <summary>
        /// The dictionary is rebuilt on every Add, which is quadratic in the column count.
        /// ToDictionary throws on a duplicate name under the case-insensitive comparer.
        /// </summary>
        private void UpdateDict() => _dict = _fields.ToDictionary(f => f.Name, StringComparer.InvariantCultureIgnoreCase);

        public Field this[int index] { get => _fields[index]; }

        public Field this[string name] { get => _dict[name]; }

        public int Count { get => _fields.Count; }
    }
}
