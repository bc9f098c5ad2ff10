/*
 * Uninstall request with a single module field, matching Install.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class Uninstall : BaseMessage
{
    public DownloadableModuleName Module;
}
