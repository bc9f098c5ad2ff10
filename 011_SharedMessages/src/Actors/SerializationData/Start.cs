/*
 * Start request naming one module on top of the inherited base fields.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class Start : BaseMessage
{
    public DownloadableModuleName Module;
}
