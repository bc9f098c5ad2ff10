/*
 * Same shape as Disable: one module field over the base message.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class Enable : BaseMessage
{
    public DownloadableModuleName Module;
}
