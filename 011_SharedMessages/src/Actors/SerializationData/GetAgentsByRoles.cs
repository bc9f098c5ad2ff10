/*
 * Query holding role name strings, the same type as RoleConst values.
 */
using System.Collections.Generic;

namespace SharedMessages.Actors.SerializationData;

public sealed class GetAgentsByRoles : BaseMessage
{
    public IList<string> Roles;
}
