/*
 * Update request carrying a whole NodeData rather than individual changed fields.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class UpdateAgent : BaseMessage
{
    public NodeData Node;
}
