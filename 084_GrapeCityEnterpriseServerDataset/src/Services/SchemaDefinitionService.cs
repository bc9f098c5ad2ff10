/*
 * Reads a data source's column schema for a given provider and connection string and returns it as
 * column names plus rows. It opens a connection through the provider manager and asks it for the
 * "columns" schema collection. If that schema is empty, it returns null and reports error 10027
 * through the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Grapecity.Enterprise.Server.Dataset.Utils;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class SchemaDefinitionService : ISchemaDefinitionService
    {
        private readonly IProviderManager _providerManager;

        public SchemaDefinitionService(IProviderManager providerManager)
        {
            _providerManager = providerManager;
        }

        public GetSchemaDefinitionReturnModel GetSchemaDefinition(GetSchemaDefinitionViewModel model,
            out ErrorResult possibleError)
        {
            possibleError = null;
            DataTable schemaTable;
            string[] columnNames;
            List<object[]> rows;
            // Only the first item of the returned tuple is used; the using block disposes the
            // connection on every exit, including the early error return.
            using (var conn = _providerManager.CreateConnection(model.Provider, model.ConnectionString).Item1)
            {
                conn.Open();
                // Throws InvalidCastException if the connection does not implement
                // IGetUnifiedSchema.
                schemaTable = ((IGetUnifiedSchema)(object)conn).GetSchema("columns");
                columnNames = schemaTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                // Type values are replaced by their names so that every cell is a plain value; for
                // example a typeof(int) cell becomes "System.Int32".
                rows = schemaTable.Select().Select(row => row.ItemArray.Select(o => o is Type ? o.ToString() : o).ToArray()).ToList();
                var schema = new GetSchemaDefinitionReturnModel()
                {
                    ColumnNames = columnNames,
                    Rows = rows,
                };

                // A schema with no columns and a schema with no rows both count as failure.
                if (columnNames.Length < 1 || rows.Count < 1)
                {
                    possibleError = new ErrorResult(10027,
                        "Get schema failed. Please verify your settings and make sure the server allows remote connections.",
                        null);
                    return null;
                }

                return schema;
            }
        }
    }
}
