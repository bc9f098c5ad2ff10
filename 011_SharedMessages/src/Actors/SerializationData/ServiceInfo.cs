/*
 * Service entry; Status is free text, not the ServiceStatus enum.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class ServiceInfo
{
    public string Name;
    public string Version;
    public bool Disabled;
    public string Status;
}
