/*
 * Wraps a SchemaDefinition so its tables list reaches GraphQL, with each table rendered by
 * TableShemaDefinitionGraphType, including its columns and rows.
 */
using GraphQL.Types;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;

namespace Grapecity.Enterprise.Server.Dataset;
public class SchemaDefinitionGraphType : ObjectGraphType<SchemaDefinition>
{
    public SchemaDefinitionGraphType()
    {        
        Field<ListGraphType<TableShemaDefinitionGraphType>>(
            "tables",
            "sheets in excel",
            resolve: x => x.Source.Tables);
    }
}
