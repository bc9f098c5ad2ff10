/*
 * Declares the contract for extractors that extract, append, rename, drop and read back stored
 * data, and the input that pairs a table name with a data reader.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataExtraction.Abstraction
{
    /// <summary>
    /// Its four members match the four type groups accepted by ColumnSchemaDefinition.GetDataType.
    /// </summary>
    public enum ColummnSchemaDefinitionDataType
    {
        Number,
        String,
        DateTime,
        Boolean
    }
    public interface IDataExtractor
    {
        void ExtractData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data);
        bool DropExtractedData(string connectionString, string datasourceId);
        void RenameExtractedData(string connectionString, string sourceDatasourceId, int sourceVersion, string targetDatasourceId, int targetVersion);
        void AppendData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data);
        IEnumerable<(string table, IEnumerable<object[]> data)> RetrieveDataPack(string connectionString, string datasourceId, int version, SchemaDefinition schemaDefinition);
    }
    public interface IImportingTable
    {
        string TableName { get; set; }
        DbDataReader Reader { get; set; }
    }
}
