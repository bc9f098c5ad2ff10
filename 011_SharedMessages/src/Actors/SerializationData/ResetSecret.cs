/*
 * Same shape as RemoveAgent: a single Id over the base fields.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class ResetSecret : BaseMessage
{
    public string Id;
}
