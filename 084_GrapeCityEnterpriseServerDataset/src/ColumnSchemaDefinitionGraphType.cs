/*
 * Exposes a ColumnSchemaDefinition to GraphQL as an object type with three string fields: the
 * column's original name, its new name and its data type, each read directly from the source
 * object.
 */
using GraphQL.Types;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;

namespace Grapecity.Enterprise.Server.Dataset;
public class ColumnSchemaDefinitionGraphType : ObjectGraphType<ColumnSchemaDefinition>
{
    public ColumnSchemaDefinitionGraphType()
    {
        Field<StringGraphType>(
            "originColumnName",
            "origin column name in table",
            resolve: x => x.Source.OriginColumnName);
        Field<StringGraphType>(
            "newColumnName",
            "new column name in table",
            resolve: x => x.Source.NewColumnName);
        Field<StringGraphType>(
            "dataType",
            "data type in c#",
            resolve: x => x.Source.DataType);        
    }
}
