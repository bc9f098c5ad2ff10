/*
 * Wraps a provider data reader so that consumers see provider-specific null markers as DBNull and
 * provider boolean columns as .NET bool. The constructor asks a converter handler, chosen by
 * provider name, for each column's output type and null marker and for the provider's boolean
 * type; GetValue and GetValues apply these per-column tables to each raw value. Typed getters such
 * as GetInt32 and GetString throw, so values must be read through GetValue, GetValues or the
 * integer indexer, while navigation, names and schema pass straight to the wrapped reader.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using Grapecity.Enterprise.Server.Dataset.COT;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.Shared
{
    internal class ReaderConverter : DbDataReader
    {
        /// <summary>
        /// One shared exception with error code 79009 is thrown by every typed getter.
        /// </summary>
        private static AnalysisServiceException _useGetValueException = new AnalysisServiceException("DataReader method not supported. Use GetValue and GetValues instead.")
        {
            ErrorCode = 79009
        };
        private IDataReader _origin;

        /// <summary>
        /// Column types reported by GetFieldType, as mapped by the converter handler from the
        /// wrapped reader's field types.
        /// </summary>
        private readonly Type[] _types;

        /// <summary>
        /// Per-column value that the provider returns in place of null; raw values equal to it are
        /// reported as DBNull.
        /// </summary>
        private readonly object[] _nullMarkers;

        /// <summary>
        /// Ordinals of columns whose provider type equals the handler's boolean type; GetValue
        /// converts their values to bool.
        /// </summary>
        private readonly HashSet<int> _boolColumns;

        private readonly IConverterHandler _converterHandler;

        public ReaderConverter(IDataReader origin, string providerName = "MonetDB")
        {
            _origin = origin;
            // The provider name picks the handler; MonetDB is used when none is given.
            _converterHandler = ConverterHandlerFactory.CreateNullValueHandler(providerName);

            _types = Enumerable.Range(0, origin.FieldCount).Select(i => _converterHandler.GetFieldOutputType(origin.GetFieldType(i))).ToArray();           

            _nullMarkers = Enumerable.Range(0, origin.FieldCount).Select(i => _converterHandler.GetNullValue(origin.GetFieldType(i))).ToArray();

            //BOOLEAN type from MonetDB can not be passed as bool to .NET
            _boolColumns = new HashSet<int>();
            for (var i = 0; i < origin.FieldCount; i++)
            {
                var rtype = origin.GetFieldType(i);
                if (rtype == _converterHandler.GetBooleanType())
                {
                    _boolColumns.Add(i);
                }
            }
        }

        public override object this[int i] => GetValue(i);

        /// <summary>
        /// Returns the wrapped reader's raw value, without the null or boolean mapping that the
        /// integer indexer applies.
        /// </summary>
        public override object this[string name] => _origin[name];

        public override int Depth => _origin.Depth;

        public override bool IsClosed => _origin.IsClosed;

        public override int RecordsAffected => _origin.RecordsAffected;

        public override int FieldCount => _origin.FieldCount;

        public override bool HasRows => true;

        public override void Close() => _origin.Close();

        protected override void Dispose(bool disposing)
        {
            // Disposing closes the wrapped reader whatever value disposing has.
            _origin.Close();
            _origin = null;
        }

        public override bool GetBoolean(int i) => throw _useGetValueException;

        public override byte GetByte(int i) => throw _useGetValueException;

        public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) => throw _useGetValueException;

        public override char GetChar(int i) => throw _useGetValueException;

        public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) => throw _useGetValueException;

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

        public override Type GetFieldType(int i) => _types[i];

        public override object GetValue(int i)
        {
            // Null handling runs before the boolean check, so a null boolean cell yields DBNull
            // rather than false. Example: a raw value equal to the column's marker returns
            // DBNull.Value, and in a boolean column any other value becomes true only when it
            // equals the handler's true constant.
            var value = _origin[i];
            if (value is DBNull || IsDbNullImpl(value, i))
            {
                return DBNull.Value;
            }

            if (_boolColumns.Contains(i))
            {
                return value.Equals(_converterHandler.GetBooleanTrueConstant());
            }
            return value;
        }

        public override int GetValues(object[] values)
        {
            // values must hold at least FieldCount elements; each slot receives the same converted
            // value GetValue returns.
            for (var i = 0; i < _origin.FieldCount; i++)
            {
                values[i] = GetValue(i);
            }
            return 0;
        }

        /// <summary>
        /// Agrees with GetValue: true for a real database null or for a value equal to the column's
        /// null marker.
        /// </summary>
        public override bool IsDBNull(int i)
        {
            if (_origin.IsDBNull(i))
            {
                return true;
            }
            var value = _origin[i];
            return IsDbNullImpl(value, i);
        }

        public override bool NextResult() => _origin.NextResult();

        public override bool Read() => _origin.Read();

        /// <summary>
        /// Compares with Equals, so a marker matches only a value of the same boxed type and
        /// content.
        /// </summary>
        private bool IsDbNullImpl(object value, int i) => value.Equals(_nullMarkers[i]);

        public override IEnumerator GetEnumerator()
        {
            // Enumeration is refused with error code 79010.
            throw new AnalysisServiceException("DataReader method GetEnumerator not supported.")
            {
                ErrorCode = 79010
            };
        }
    }
}
