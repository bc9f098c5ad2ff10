/*
 * Agent creation request; Port is text, so no numeric range is checked.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class CreateAgent : BaseMessage
{
    public string Name;
    public string Description;
    public string Host;
    public string Port;
}
