/*
 * Query with a list of ids; the auto-property stays null unless set.
 */
using System.Collections.Generic;

namespace SharedMessages.Actors.SerializationData;

public sealed class GetAgents : BaseMessage
{
    public List<string> AgentIds { get; set; }
}
