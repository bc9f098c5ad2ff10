/*
 * Byte request naming one module together with a full NodeData record.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class GetBytes : BaseMessage
{
    public DownloadableModuleName Module;
    public NodeData NodeData;
}
