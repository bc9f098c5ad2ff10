/*
 * Wraps an Npgsql data reader behind the data model's reader interface, passing most calls
 * straight through. Only values are altered: geometric Npgsql types are reported as database null,
 * and network address values are turned into text. Schema queries are delegated to the schema
 * provider given at construction, and nested readers from GetData are wrapped the same way so they
 * get the same value conversions.
 */
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using IDataReader = GrapeCity.DataModel.SemanticModeling.Data.IDataReader;
using System;
using System.Collections.Generic;
using NpgsqlTypes;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using System.Net.NetworkInformation;
using System.Net;

namespace GrapeCity.DataModel.DataProviders.PostgreSQL
{
    internal class PostgreSqlDataReader : IDataReader
    {
        /// <summary>
        /// Used only to answer GetSchema; it is passed on unchanged to nested readers.
        /// </summary>
        private readonly SchemaProvider _schemaProvider;
        private readonly System.Data.IDataReader _dataReader;

        public PostgreSqlDataReader(System.Data.IDataReader dataReader, SchemaProvider schemaProvider)
        {
            // Both dependencies are required up front so later calls never need null checks.
            if (dataReader == null)
            {
                throw new ArgumentNullException(nameof(dataReader));
            }

            if (schemaProvider == null)
            {
                throw new ArgumentNullException(nameof(schemaProvider));
            }

            _dataReader = dataReader;
            _schemaProvider = schemaProvider;
        }

        public void Dispose()
        {
            // Disposing the wrapper disposes the native reader it owns.
            _dataReader.Dispose();
        }

        public int FieldCount => _dataReader.FieldCount;

        public Type GetFieldType(int fieldIndex)
        {
            return _dataReader.GetFieldType(fieldIndex);
        }

        public string GetName(int fieldIndex)
        {
            return _dataReader.GetName(fieldIndex);
        }

        public int GetOrdinal(string fieldName)
        {
            return _dataReader.GetOrdinal(fieldName);
        }

        public object GetValue(int fieldIndex)
        {
            // Goes through ReadValue so every value read by index gets the type conversions.
            return ReadValue(fieldIndex);
        }

        /// <summary>
        /// PostgreSQL 存在内建类型 point、line、lseg、box、path 和 polygon，Npgsql 为这些类型默认转为了 NpgsqlTypes 命名空间下的相同名称的类型，
        /// 目前数据建模尚无法识别这些类型，所以这里对此类类型返回空值。
        /// 另外，Npgsql 将 PostgreSQL 原生数据类型 inet 默认转换为 System.Net.IpAddress 类型，mac 默认转换为 System.Net.NetworkInformation.PhysicalAddress 类型，
        /// 这两类值转换为文本返回。
        /// </summary>
        object ReadValue(int fieldIndex)
        {
            var value = _dataReader.GetValue(fieldIndex);
            // Types are compared exactly, so a subclass of one of the listed types would pass
            // through unchanged.
            var type = value.GetType();
            // All six geometric types are dropped to DBNull.Value, so callers see them as nulls
            // rather than as unknown objects.
            if (type == typeof(NpgsqlBox) || type == typeof(NpgsqlCircle) || type == typeof(NpgsqlPoint) || type == typeof(NpgsqlPath) || type == typeof(NpgsqlLSeg) || type == typeof(NpgsqlPolygon))
            {
                return DBNull.Value;
            }
            // Both address types are returned as their ToString text, so these columns arrive as
            // strings.
            if (type == typeof(IPAddress) || type == typeof(PhysicalAddress))
            {
                return value.ToString();
            }
            return value;
        }

        public IDataReader GetData(int fieldIndex)
        {
            // The nested reader is wrapped again with the same schema provider, so its values are
            // converted the same way.
            return new PostgreSqlDataReader(_dataReader.GetData(fieldIndex), _schemaProvider);
        }

        public IEnumerable<SchemaItem> GetSchema()
        {
            // The schema is read from the native reader, not from this wrapper.
            return _schemaProvider.GetSchema(_dataReader);
        }

        public bool Read()
        {
            return _dataReader.Read();
        }

        public bool NextResult()
        {
            return _dataReader.NextResult();
        }
    }
}
