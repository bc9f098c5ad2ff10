/*
 * Configuration update carrying its settings as one Configs string, like GlobalConfiguration.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class SetConfiguration : BaseMessage
{
    public string Configs;
}
