/*
 * Install request holding one module value, like the other module commands.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class Install : BaseMessage
{
    public DownloadableModuleName Module;
}
