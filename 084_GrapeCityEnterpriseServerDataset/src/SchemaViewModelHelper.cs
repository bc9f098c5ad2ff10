/*
 * Produces a renamed copy of a data source schema using the table mappings stored in a
 * DataSourceDocument. First, every mapping must name an existing table or view by its qualified
 * key, "schema.origin", or just the origin name when there is no schema. If any mapping does not,
 * NameMappingException is thrown. Then each table and view is copied, with the mapped display name
 * applied where one exists.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using Grapecity.Enterprise.Server.Dataset;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class SchemaViewModelHelper
    {
        public static DataSourceSchemaViewModel ModelConverterWithMappingConfig(DataSourceSchemaViewModel viewModel, DataSourceDocument datasourcedocument)
        {
            if (!CheckMappingConfigs(viewModel, datasourcedocument.MappingConfigs))
            {
                throw new NameMappingException("mappingWithContextSchemaNotMatch");
            }
            // A new model is built, so the input viewModel is left untouched.
            DataSourceSchemaViewModel result = DataSourceSchemaViewModel.CreateEmptyModel();
            result.Id = viewModel.Id;
            result.Name = viewModel.Name;
            result.Provider = viewModel.Provider;
            result.MappingConfigs = datasourcedocument.MappingConfigs;
            foreach (TableSchemaViewModel table in viewModel.Tables)
            {
                result.Tables.Add(TableConverterWithMappingConfig(table, datasourcedocument));
            }
            foreach (TableSchemaViewModel view in viewModel.Views)
            {
                result.Views.Add(TableConverterWithMappingConfig(view, datasourcedocument));
            }
            return result;
        }
        static bool CheckMappingConfigs(DataSourceSchemaViewModel viewModel, List<TableMappingInfo> mappingConfigs)
        {
            List<string> tableViewNames = new List<string>();
            // Keys are built the same way as in TableConverterWithMappingConfig. For example,
            // schema "dbo" and origin "Orders" give "dbo.Orders", while an empty schema gives
            // "Orders".
            viewModel.Tables.ForEach(t => tableViewNames.Add(string.IsNullOrEmpty(t.TableSchema) ? t.OriginName : $"{t.TableSchema}.{t.OriginName}"));
            viewModel.Views.ForEach(v => tableViewNames.Add(string.IsNullOrEmpty(v.TableSchema) ? v.OriginName : $"{v.TableSchema}.{v.OriginName}"));
            // An empty mapping list passes the check, and every table then keeps its original
            // names.
            foreach (var mappingConfig in mappingConfigs)
            {
                if (!tableViewNames.Contains(mappingConfig.TableOriginalName))
                {
                    return false;
                }
            }
            return true;
        }
        static TableSchemaViewModel TableConverterWithMappingConfig(TableSchemaViewModel table, DataSourceDocument attachment)
        {
            TableSchemaViewModel result = TableSchemaViewModel.CreateEmptyModel();
            // Find returns the first mapping whose original name equals this table's key, or null
            // when there is none.
            TableMappingInfo mappingInfo = attachment.MappingConfigs?.Find(c => c.TableOriginalName.Equals(string.IsNullOrEmpty(table.TableSchema) ? table.OriginName : $"{table.TableSchema}.{table.OriginName}"));
            // Without a mapping, or with an empty display name, the table keeps its name, origin
            // name and schema unchanged.
            if (mappingInfo is null || string.IsNullOrEmpty(mappingInfo.TableDisplayName))
            {
                result.Name = table.Name;
                result.OriginName = table.OriginName;
                result.TableSchema = table.TableSchema;
                result.Columns = table.Columns;
            }
            else
            {
                // For example, "sales.Orders" gives schema "sales", table "Orders" and name
                // "sales.Orders", while "Orders" gives schema "" and name "Orders". For "a.b.c",
                // only "a" and "b" are used.
                string[] tableAndSchema = mappingInfo.TableDisplayName.Split('.');
                string schemaName = tableAndSchema.Length > 1 ? tableAndSchema[0] : "";
                string tableName = tableAndSchema.Length > 1 ? tableAndSchema[1] : tableAndSchema[0];
                result.Name = string.IsNullOrEmpty(schemaName) ? tableName : $"{schemaName}.{tableName}";
                result.OriginName = tableName;
                result.TableSchema = schemaName;
                // Columns are carried over unchanged in both branches; only the table naming
                // changes.
                result.Columns = table.Columns;
            }
            return result;
        }

    }
}
