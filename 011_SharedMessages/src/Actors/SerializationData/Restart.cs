/*
 * Restart request naming one module, the same shape as Start and Stop.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class Restart : BaseMessage
{
    public DownloadableModuleName Module;
}
