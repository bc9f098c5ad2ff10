/*
 * Sealed message carrying one module value plus the inherited base fields.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class Disable : BaseMessage
{
    public DownloadableModuleName Module;
}
