/*
 * Carries configuration as a single string rather than as structured fields.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class GlobalConfiguration : BaseMessage
{
    public string Configs;
}
