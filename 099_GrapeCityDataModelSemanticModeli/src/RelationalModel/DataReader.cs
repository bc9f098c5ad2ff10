/*
 * Adapts a System.Data.IDataReader to the library's IDataReader. Row, field and result-set calls
 * pass straight to the wrapped reader, while schema requests go to the SchemaProvider given at
 * construction.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    public class DataReader : IDataReader
    {
        private readonly SchemaProvider _schemaProvider;
        private readonly System.Data.IDataReader _dataReader;

        /// <summary>
        /// Both arguments are required. From here on the wrapper owns the reader, because Dispose
        /// disposes it.
        /// </summary>
        public DataReader(System.Data.IDataReader dataReader, SchemaProvider schemaProvider)
        {
            if (dataReader == null)
            {
                throw new ArgumentNullException("dataReader");
            }

            if (schemaProvider == null)
            {
                throw new ArgumentNullException("schemaProvider");
            }

            _dataReader = dataReader;
            _schemaProvider = schemaProvider;
        }

        public void Dispose()
        {
            _dataReader.Dispose();
        }

        public Int32 FieldCount { get { return _dataReader.FieldCount; } }

        public Type GetFieldType(Int32 fieldIndex)
        {
            return _dataReader.GetFieldType(fieldIndex);
        }

        public String GetName(Int32 fieldIndex)
        {
            return _dataReader.GetName(fieldIndex);
        }

        public Int32 GetOrdinal(String fieldName)
        {
            return _dataReader.GetOrdinal(fieldName);
        }

        public Object GetValue(Int32 fieldIndex)
        {
            return _dataReader.GetValue(fieldIndex);
        }

        public IDataReader GetData(Int32 fieldIndex)
        {
            // A nested reader is wrapped the same way and shares this reader's schema provider.
            return new DataReader(_dataReader.GetData(fieldIndex), _schemaProvider);
        }

        public IEnumerable<SchemaItem> GetSchema()
        {
            // The provider computes the schema from the live reader on every call; nothing is
            // cached here.
            return _schemaProvider.GetSchema(_dataReader);
        }

        public Boolean Read()
        {
            return _dataReader.Read();
        }

        public Boolean NextResult()
        {
            return _dataReader.NextResult();
        }
    }
}
