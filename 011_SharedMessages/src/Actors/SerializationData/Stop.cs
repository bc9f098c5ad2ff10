/*
 * Stop request naming one module; it mirrors Start field for field.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class Stop : BaseMessage
{
    public DownloadableModuleName Module;
}
