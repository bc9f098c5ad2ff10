/*
 * Defines access entries that pair a role name with a list of operations, in two forms: typed
 * operation values and plain strings. Each form has a matching GraphQL input type with a required
 * Role and an Ops list.
 */
using System.Collections.Generic;
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    using GrapeCity.Enterprise.Storage.Facade;

    public class AccessEntryDto
    {
        public string Role { get; set; }

        public List<Operations> Ops { get; set; }
    }
    
    /// <summary>
    /// Holds operations as unvalidated strings, matching the shape that AccessDocEntryInputType
    /// accepts.
    /// </summary>
    public class AccessEntryStringDto
    {
        public string Role { get; set; }

        public List<string> Ops { get; set; }
    }

    public class AccessEntryInputType : InputObjectGraphType
    {
        public AccessEntryInputType()
        {
            Field<NonNullGraphType<StringGraphType>>("Role", Description = "Role name.");
            // Ops is not wrapped in NonNullGraphType, so it may be omitted.
            Field<ListGraphType<AclOperationEnum>>("Ops", Description = "Operation enumeration.");
        }
    }
    public class AccessDocEntryInputType : InputObjectGraphType
    {
        public AccessDocEntryInputType()
        {
            Field<NonNullGraphType<StringGraphType>>("Role", Description = "Role name.");
            Field<ListGraphType<StringGraphType>>("Ops", Description = "Operation enumeration.");
        }
    }
}
