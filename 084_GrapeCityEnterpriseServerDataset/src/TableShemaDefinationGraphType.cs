/*
 * Renders a TableShemaDefination as a GraphQL object with its original name, new name and columns,
 * each column going through ColumnSchemaDefinitionGraphType. Unlike TableShemaDefinitionGraphType,
 * it has no rows field.
 */
using GraphQL.Types;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;

namespace Grapecity.Enterprise.Server.Dataset;
public class TableShemaDefinationGraphType : ObjectGraphType<TableShemaDefination>
{
    public TableShemaDefinationGraphType()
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
    }
}
