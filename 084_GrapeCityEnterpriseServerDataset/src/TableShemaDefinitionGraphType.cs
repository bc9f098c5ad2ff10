/*
 * Renders a TableShemaDefination with its original name, new name, column schemas and row data.
 * Columns are nested through ColumnSchemaDefinitionGraphType and rows through RowDataGraphType,
 * and SchemaDefinitionGraphType uses this type for its tables.
 */
using GraphQL.Types;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;

namespace Grapecity.Enterprise.Server.Dataset;
public class TableShemaDefinitionGraphType : ObjectGraphType<TableShemaDefination>
{
    public TableShemaDefinitionGraphType()
    {
        Field<StringGraphType>(
            "originTableName",
            "origin sheet name in excel",
            resolve: x => x.Source.OriginTableName);
        Field<StringGraphType>(
            "newTableName",
            "new sheet name",
            resolve: x => x.Source.NewTableName);
        Field<ListGraphType<ColumnSchemaDefinitionGraphType>>(
            "columns",
            "columns in table",
            resolve: x => x.Source.Columns);
        // Rows are returned in the order of the source's Rows collection, each one rendered as a
        // list of stringified cells.
        Field<ListGraphType<RowDataGraphType>>(
            "rows",
            "rows for table",
            resolve: x => x.Source.Rows);
    }
}
