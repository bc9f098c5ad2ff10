/*
 * Builds schema views of a data source: its tables and views and its data source parameters. The
 * DataSourceSchemaViewModel constructor opens a SchemaHelper for the provider and connection
 * string, reads the unified table and view lists, wraps each row in a TableSchemaViewModel and
 * sorts both lists by name ignoring case. It then expands parameters that have no table.
 * SchemaViewBase supplies bracketed display names to derived views, and a result wrapper collects
 * several models with their errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using System.Data;
using System.Dynamic;
using System.Web;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Names one table or view by data source, schema and table name, with its type and full name.
    /// </summary>
    public class TableSchemaQueryViewModel
    {
        public string DataSourceId { get; set; }

        public string Schema { get; set; }

        public string TableName { get; set; }


        public string Type { get; set; }

        public string FullName { get; set; }
    }

    public abstract class SchemaViewBase
    {
        /// <summary>
        /// A null or empty schema returns the bare table name, with null turned into ""; otherwise
        /// both parts are bracketed, so ("dbo", "Orders") gives "[dbo].[Orders]" and a null table
        /// name gives "[dbo].[]".
        /// </summary>
        protected string BuildDisplayTableName(string schemaName, string tableName)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                return tableName ?? "";
            }
            return $"[{schemaName}].[{tableName}]";
        }
    }
    public class ColumnViewModel
    {
        public string Name { get; set; }

        public string Alias { get; set; }

        public string DataType { get; set; }

        public bool AllowDBNull { get; set; }

        public string Description { get; set; }

        public bool IsContainTimeZone { get; set; }
    }

    public class DataSourceSchemasResult
    {
        public List<DataSourceSchemaViewModel> Models { get; set; } = new List<DataSourceSchemaViewModel>();

        /// <summary>
        /// Typed as object, so any error shape can be added.
        /// </summary>
        public List<object> Errors { get; set; } = new List<object> {};
    }


    public class DataSourceSchemaViewModel : SchemaViewBase
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Provider { get; set; }

        //Adapt（CDB-11164）
        public static DataSourceSchemaViewModel CreateEmptyModel() => new DataSourceSchemaViewModel()
        {
        };

        public List<TableMappingInfo> MappingConfigs { get; set; } = new List<TableMappingInfo>();
        public List<TableSchemaViewModel> Tables { get; set; } = new List<TableSchemaViewModel>();

        public List<TableSchemaViewModel> Views { get; set; } = new List<TableSchemaViewModel>();

        /// <summary>
        /// A public field rather than a property; it starts empty and the main constructor fills
        /// it.
        /// </summary>
        public List<DataSourceParameterDefinition> DatasourceParameters = new List<DataSourceParameterDefinition>();

        /// <summary>
        /// Used by CreateEmptyModel; every list stays empty and Id, Name and Provider stay null.
        /// </summary>
        private DataSourceSchemaViewModel() { }

        /// <summary>
        /// Reads the schema while constructing, so building the model does I/O and any error from
        /// the helper reaches the caller. loadColumns is passed on to each table view.
        /// </summary>
        public DataSourceSchemaViewModel(IProviderManager providerMgr, string datasourceDocId,string datasourceDocName,string providerName, string connectionString, bool loadColumns, List<TableMappingInfo> tableMappingInfos)
        {
            Id = datasourceDocId;
            Name = datasourceDocName;
            Provider = providerName;
            // Replaces the empty default list with the caller's list, which may be null.
            MappingConfigs = tableMappingInfos; 
            // The helper is disposed when this block ends, so every schema read, including
            // parameters, must stay inside it.
            using (var db = new SchemaHelper(providerMgr, providerName, connectionString))
            {
                var dtTables = db.GetUnifiedSchema("tables");
                foreach (DataRow dr in dtTables.Rows)
                {
                    // TableSchema may be missing or DBNull, and "as string" gives null for it;
                    // TableName is cast directly and must hold a string.
                    Tables.Add(new TableSchemaViewModel(db, dr["TableSchema"] as string, (string)dr["TableName"], loadColumns));
                }
                if (Tables.Any())
                {
                    // Sorting happens once all rows are added, so names "b", "A", "c" come out as
                    // "A", "b", "c".
                    Tables = Tables.OrderBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ToList();
                }
                var dtViews = db.GetUnifiedSchema("views");
                foreach (DataRow dr in dtViews.Rows)
                {
                    // Views are read and sorted the same way as tables, on the same open helper.
                    Views.Add(new TableSchemaViewModel(db, dr["TableSchema"] as string, (string)dr["TableName"], loadColumns));
                }
                if (Views.Any())
                {
                    Views = Views.OrderBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ToList();
                }

                //CDB-10421 Get datasource parameters
                var paras= db.GetUriParameters(); //DataSource Level
                // A parameter with a table name is kept as it is, while one without a table name
                // applies to the whole data source and is expanded.
                foreach (var p in paras)  //Table Level
                {
                    if (p.TableName == null)
                    {
                        // Only Tables is walked, so views get no copies, and with no tables a
                        // data-source-level parameter is dropped.
                        foreach (var t in Tables)
                        {
                            // One copy is made per table, carrying that table's OriginName, so one
                            // parameter and three tables yield three entries.
                            DatasourceParameters.Add(new DataSourceParameterDefinition { Name = p.Name, DataType = p.DataType, DefaultValue = p.DefaultValue, IsMultivalued = p.IsMultivalued, Delimiter = p.Delimiter, TableName = t.OriginName });
                        }
                    } 
                    else
                    {
                        DatasourceParameters.Add(p);
                    }
                }
            }
        }
    }
}
