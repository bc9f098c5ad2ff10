/*
 * Common base giving every derived request an agent id and secret.
 */
namespace SharedMessages.Actors.SerializationData;

public abstract class BaseMessage
{
    public string AgentId;
    public string Secret { get; set; }
}
