/*
 * Maps a Column to a GraphQL object type whose fields each read one property of the source column,
 * with addIndex as a boolean and the rest as strings.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Dataset;

public class ColumnType : ObjectGraphType<Column>
{
    public ColumnType()
    {
        // Overrides the schema type name, so queries and introspection see columnType instead of a
        // name derived from the class.
        Name = "columnType";

        Field<BooleanGraphType>("addIndex", resolve: context => context.Source.AddIndex);

        Field<StringGraphType>("name", resolve: context => context.Source.Name);

        Field<StringGraphType>("dbColumnName", resolve: context => context.Source.DbColumnName);

        Field<StringGraphType>("type", resolve: context => context.Source.Type);

        Field<StringGraphType>("fieldDescription", resolve: context => context.Source.FieldDescription);
    }
}
