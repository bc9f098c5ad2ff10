/*
 * Removal request with its own Id alongside the inherited AgentId field.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class RemoveAgent : BaseMessage
{
    public string Id;
}
