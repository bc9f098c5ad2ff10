using System;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Reader
{
    /// <summary>
    /// Base of the in-memory data readers: every typed getter reads the current row through the
    /// ordinal indexer and converts the value, so a reader only supplies the row access.
    /// </summary>
    public abstract class GCReaderBase : DbDataReader
    {
        public override object GetValue(int ordinal)
        {
            return this[ordinal];
        }

        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));

        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));

        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));

        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal));

        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));

        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));

        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));

        public override Guid GetGuid(int ordinal)
        {
            var value = GetValue(ordinal);
            return value is Guid guid ? guid : Guid.Parse(Convert.ToString(value));
        }

        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));

        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));

        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));

        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal));

        public override string GetDataTypeName(int ordinal) => GetFieldType(ordinal).Name;

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var bytes = (byte[])GetValue(ordinal);
            if (buffer == null)
            {
                return bytes.Length;
            }
            var count = (int)Math.Max(0, Math.Min(length, bytes.Length - dataOffset));
            Array.Copy(bytes, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            var chars = GetString(ordinal).ToCharArray();
            if (buffer == null)
            {
                return chars.Length;
            }
            var count = (int)Math.Max(0, Math.Min(length, chars.Length - dataOffset));
            Array.Copy(chars, dataOffset, buffer, bufferOffset, count);
            return count;
        }
    }
}
