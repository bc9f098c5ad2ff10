/*
 * Upgrade request naming one module, the same shape as Install.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class Upgrade : BaseMessage
{
    public DownloadableModuleName Module;
}
