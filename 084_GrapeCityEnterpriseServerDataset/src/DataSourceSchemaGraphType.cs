/*
 * Defines the GraphQL object types that turn data source schema view models into query results. A
 * DataSourceSchemasGraphType result carries a list of errors and a list of models. Each model
 * resolves through DataSourceSchemaGraphType into tables and views, which both use
 * DatasourceSchemaTableGraphType and its column type, as well as parameters and mapping configs.
 * TableSchemaGraphType and TableSchemaQueryGraphType describe a single table. Most resolvers
 * return a source property unchanged; the parameters field is rebuilt into new objects first.
 */
using System.Collections.Generic;
using System.Linq;
using GraphQL.Execution;
using GraphQL.Resolvers;
using GraphQL.Types;
using GrapeCity.Enterprise.Data.DatasetManager;
using CorrelationId;
#nullable enable
namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Top-level result type that returns errors and models side by side, so one response can
    /// report failures next to any models it did load.
    /// </summary>
    public class DataSourceSchemasGraphType : ObjectGraphType<DataSourceSchemasResult>
    {
        public DataSourceSchemasGraphType()
        {
            Field<ListGraphType<StringGraphType>>("errors", "errors", resolve: x => x.Source.Errors);
            Field<ListGraphType<DataSourceSchemaGraphType>>("models", "models",  resolve: x => x.Source.Models);
        }
    }
    public class DataSourceSchemaGraphType : ObjectGraphType<DataSourceSchemaViewModel>
    {
        public DataSourceSchemaGraphType()
        {
            Field<StringGraphType>("id", "Datasource id", resolve: x => x.Source.Id);
            Field<StringGraphType>("name", "Datasource name", resolve: x => x.Source.Name);
            Field<StringGraphType>("provider", "Datasource provider", resolve: x => x.Source.Provider);
            // Tables and views share one graph type, so a view exposes the same name, originName,
            // tableSchema and columns fields as a table.
            Field<ListGraphType<DatasourceSchemaTableGraphType>>("tables", "Datasource tables", resolve: x => x.Source.Tables);
            Field<ListGraphType<DatasourceSchemaTableGraphType>>("views", "Datasource views", resolve: x => x.Source.Views);
            // Each source parameter is copied into a new DataSourceParameter, with DefaultValue
            // moved into Value, which DatasourceParameterGraphType later exposes as
            // "defaultvalue". When DatasourceParameters is null, the ?. operator makes the field
            // resolve to null rather than to an empty list.
            Field<ListGraphType<DatasourceParameterGraphType>>("parameters", "Datasource parameters", resolve: x => x.Source.DatasourceParameters?.Select(p => new GrapeCity.Enterprise.Data.DatasetManager.DataSourceParameter()
            {
                Name = p.Name,
                Value = p.DefaultValue,
                DataType = p.DataType,
                IsMultivalued = p.IsMultivalued,
                Delimiter = p.Delimiter,
                TableName = p.TableName
            }).ToList());
            Field<ListGraphType<TableMappingInfoGraphType>>("mappingConfigs", "Datasource mapping configs", resolve: x => x.Source.MappingConfigs);
        }
    }

    public class DatasourceParameterGraphType : ObjectGraphType<GrapeCity.Enterprise.Data.DatasetManager.DataSourceParameter>
    {
        public DatasourceParameterGraphType()
        {
            // Declared non-null, so a parameter whose Name is null produces a GraphQL error for
            // this field instead of a null value.
            Field<NonNullGraphType<StringGraphType>>("name", "Datasource parameter name", resolve: x => x.Source.Name);
            Field<StringGraphType>("defaultvalue", "Datasource parameter default value", resolve: x => x.Source.Value ?? string.Empty);
            Field<StringGraphType>("datatype", "Datasource parameter data type", resolve: x => x.Source.DataType);
            Field<BooleanGraphType>("ismultivalued", "whether the Datasource parameter is muiltivalued", resolve: x => x.Source.IsMultivalued);
            Field<StringGraphType>("delimiter", "chracter used to join value of multivalued Datasource parameter", resolve: x => x.Source.Delimiter);
            Field<StringGraphType>("tablename", "the table that use the parameter", resolve: x => x.Source.TableName);
        }
    }

    public class DatasourceSchemaTableGraphType : ObjectGraphType<TableSchemaViewModel>
    {
        public DatasourceSchemaTableGraphType()
        {
            Field<StringGraphType>("name", "Table name", resolve: x => x.Source.Name);
            Field<StringGraphType>("originName", "Table originName", resolve: x => x.Source.OriginName);
            Field<StringGraphType>("tableSchema", "Table schema", resolve: x => x.Source.TableSchema);
            Field<ListGraphType<DatasourceSchemaColumnGraphType>>("columns", "Table schema", resolve: x => x.Source.Columns);
        }
    }

    public class DatasourceSchemaColumnGraphType: ObjectGraphType<ColumnViewModel>
    {
        public DatasourceSchemaColumnGraphType()
        {
            Field<StringGraphType>("name", "Column name", resolve: x => x.Source.Name);
            Field<StringGraphType>("dataType", "Column data type", resolve: x => x.Source.DataType);
            // This field name keeps its PascalCase spelling, unlike its siblings, so queries must
            // ask for "AllowDBNull" exactly.
            Field<BooleanGraphType>("AllowDBNull", "Column allow DBNull", resolve: x => x.Source.AllowDBNull);
        }
    }

    public class TableSchemaGraphType :ObjectGraphType<TableSchemaResult>
    {
        public TableSchemaGraphType()
        {
            Field<StringGraphType>("fullname", "Table fullname", resolve: x => x.Source.Fullname);
            // Reuses the column graph type from the data source table type, so a single-table
            // result has the same column shape as the full schema listing.
            Field<ListGraphType<DatasourceSchemaColumnGraphType>>("columns", "Table schema", resolve: x => x.Source.Columns);
        }
    }

    /// <summary>
    /// Result model rendered by TableSchemaGraphType: a table's full name and its columns as
    /// ColumnViewModel items, the same model that DatasourceSchemaColumnGraphType reads.
    /// </summary>
    public class TableSchemaResult
    {
        public string Fullname { get; set; }
        public List<ColumnViewModel> Columns { get; set; }
    }

    /// <summary>
    /// Exposes the identifying details of a table request (data source id, schema, table name, type
    /// and full name). The FullName property is published under the lowercase field name
    /// "fullname".
    /// </summary>
    public class TableSchemaQueryGraphType : ObjectGraphType<TableSchemaQueryViewModel>
    {
        public TableSchemaQueryGraphType()
        {
            Field<StringGraphType>("dataSourceId", "Datasource id", resolve: x => x.Source.DataSourceId);
            Field<StringGraphType>("schema", "Table schema", resolve: x => x.Source.Schema);
            Field<StringGraphType>("tableName", "Table name", resolve: x => x.Source.TableName);
            Field<StringGraphType>("type", "Table type", resolve: x => x.Source.Type);
            Field<StringGraphType>("fullname", "Table fullname", resolve: x => x.Source.FullName);
        }
    }
}
