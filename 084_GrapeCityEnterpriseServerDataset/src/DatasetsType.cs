/*
 * Maps three data-source model types onto GraphQL object types so a schema can expose them:
 * parameter definitions, and table mappings whose columns field nests the column mapping type.
 * Each constructor registers fields whose resolvers read one property straight off the source
 * object, with no conversion.
 */
using GraphQL.Types;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.Abstraction;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DataSourceParameterGraphType : ObjectGraphType<DataSourceParameterDefinition>
    {
        public DataSourceParameterGraphType()
        {
            // Name is declared non-null, so under GraphQL rules a null Name makes the query report
            // an error for this field instead of returning null; the other parameter fields may be
            // null.
            Field<NonNullGraphType<StringGraphType>>("name", description: "Name of datasource parameter", resolve: x => x.Source.Name);
            Field<StringGraphType>("defaultvalue", description: "Default value of datasource parameter", resolve: x => x.Source.DefaultValue);
            Field<StringGraphType>("datatype", description: "Datasource parameter data type", resolve: x => x.Source.DataType);
            Field<BooleanGraphType>("ismultivalued", description: "whether the Datasource parameter is muiltivalued", resolve: x => x.Source.IsMultivalued);
            Field<StringGraphType>("delimiter", description: "chracter used to join value of multivalued Datasource parameter", resolve: x => x.Source.Delimiter);
            Field<StringGraphType>("tablename", description: "the table that use the parameter", resolve: x => x.Source.TableName);
        }
    }

    public class TableMappingInfoGraphType : ObjectGraphType<TableMappingInfo>
    {
        public TableMappingInfoGraphType()
        {
            // Field names here are camelCase, unlike the lowercase names of the parameter type,
            // and clients must query them exactly as written.
            Field<NonNullGraphType<StringGraphType>>("tableOriginalName", description: "Original name of table", resolve: x => x.Source.TableOriginalName);
            Field<NonNullGraphType<StringGraphType>>("tableDisplayName", description: "Display name of table", resolve: x => x.Source.TableDisplayName);
            // The list element type is the column graph type below, so each ColumnMappingInfo in
            // Columns is resolved by that type's fields.
            Field<ListGraphType<ColumnMappingInfoGraphType>>("columns", description: "current table columns' information", resolve: x => x.Source.Columns);
        }
    }

    public class ColumnMappingInfoGraphType : ObjectGraphType<ColumnMappingInfo>
    {
        public ColumnMappingInfoGraphType()
        {
            Field<NonNullGraphType<StringGraphType>>("columnOriginalName", description: "Original name of column", resolve: x => x.Source.ColumnOriginalName);
            Field<NonNullGraphType<StringGraphType>>("columnDisplayName", description: "Display name of column", resolve: x => x.Source.ColumnDisplayName);
        }
    }
}
