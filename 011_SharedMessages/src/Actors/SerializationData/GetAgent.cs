/*
 * Query with its own Id, separate from the inherited AgentId field.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class GetAgent : BaseMessage
{
    public string Id;
}
