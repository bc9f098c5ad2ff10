/*
 * Moves table data between data packs and the extraction database. Import decodes the base64 text
 * and reads its tables lazily through a TableStreamReader. It hands them to the provider's data
 * extractor under a fresh GUID id and version 0, using the configured extraction connection
 * string. Reading asks the extractor for the tables stored under a given id and version. It writes
 * each table into a new memory stream, using column types from the deserialized schema definition,
 * and returns that stream rewound to the start.
 */
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public class DataSourceDataPackService : IDataSourceDataPackService
    {
        private readonly IProviderManager _providerManager;
        private ILogger _logger;

        public DataSourceDataPackService(IProviderManager providerManager)
        {
            _providerManager = providerManager;
            // The logger stays null when the provider manager has no logger factory, so every log
            // call below uses the null-conditional operator.
            _logger = providerManager.LoggerFactory?.CreateLogger<DataSourceDataPackService>();
        }

        public (string datasourceId, int version) ImportDataSourceDataPack(string base64DataPack)
        {
            var dataPack = Convert.FromBase64String(base64DataPack);
            using(var ms = new MemoryStream(dataPack))
            using (var reader = new TableStreamReader(ms, System.Text.Encoding.UTF8))
            {
                // ReadTables is an iterator, so nothing is read on this line. Tables can only be
                // pulled while the using block keeps the stream and reader open, so ExtractData
                // has to enumerate them before it returns.
                var tables = ReadTables(reader);
                var dataExtractor = _providerManager.GetDataExtractor();
                string datasourceId = Guid.NewGuid().ToString();
                int version= 0;

                var connectStr = _providerManager.ExtractionConfig.ConnectionString;

                dataExtractor.ExtractData(connectStr, datasourceId, version, tables);
                _logger?.LogDebug($"DataPack imported with DataSourceId={datasourceId}, Version={version}");
                return ( datasourceId, version);
            }
        }

        private class ImportingTable : IImportingTable
        {
            public string TableName { get; set; }
            public System.Data.Common.DbDataReader Reader { get; set; }
        }

        internal static IEnumerable<IImportingTable> ReadTables(TableStreamReader tableReader)
        {
            while(tableReader.ReadTable())
            {
                var table = new ImportingTable
                {
                    TableName = tableReader.CurrentTableName,
                    Reader = tableReader.CurrentDataRowStreamReader
                };
                // Yields one table for each successful ReadTable call; the loop ends when
                // ReadTable returns false.
                yield return table;
            }
        }
        public async Task<Stream> ReadDataSourceDataPackAsync(string datasourceId, int version, string schemaDefinitionJson)
        {
            var schemaDefinition = JsonConvert.DeserializeObject<SchemaDefinition>(schemaDefinitionJson);
            var tables = _providerManager.GetDataExtractor().RetrieveDataPack(_providerManager.ExtractionConfig.ConnectionString, datasourceId, version, schemaDefinition);

            // The stream is returned to the caller, so it is not disposed here and the caller owns
            // it.
            var ms = new MemoryStream();
            using (TableStreamWriter writer = new TableStreamWriter(ms, Encoding.UTF8))
            {
                foreach (var table in tables)
                {
                    var (tableName, rows) = table;
                    // Single throws unless exactly one schema table has a NewTableName equal to
                    // the returned table name. The column type list follows that schema table's
                    // column order.
                    var columns = schemaDefinition.Tables.Single(t => t.NewTableName == tableName)
                                      .Columns.Select(c => c.GetDataType()).ToList();
                    await writer.WriteTableAsync(tableName, columns, rows);
                }
            }
            //seek back to the beginning before return stream
            ms.Position = 0;

            _logger?.LogDebug($"DataPack with DataSourceId={datasourceId} and Version={version} was fetched from extraction database.");
            return ms;
        }
    }
}
