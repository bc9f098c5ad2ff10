/*
 * Generic envelope pairing a module and push description with a reference of type T.
 */
namespace SharedMessages.Actors.SerializationData;

public class Pushed<T>
{
    public DownloadableModuleName Module;
    public PushDescription Description;
    public T SourceRef;
}
