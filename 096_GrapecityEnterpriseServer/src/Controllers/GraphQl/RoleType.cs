/*
 * Exposes RoleInfo to GraphQL as a role with three string fields, id, name and type, each read
 * straight from the source object.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    class RoleType : ObjectGraphType<RoleInfo>
    {
        public RoleType() : base()
        {
            Field<StringGraphType>("id", "Role id", null, x => x.Source.Id);
            Field<StringGraphType>("name", "Role name", null, x => x.Source.Name);
            Field<StringGraphType>("type", "Role type(user role or system role)", null, x => x.Source.Type);
        }
    }
}
