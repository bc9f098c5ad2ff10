/*
 * Five lifecycle states; NotInstalled is zero, so it is the default value.
 */
namespace SharedMessages.Actors.SerializationData;

public enum ServiceStatus
{
    NotInstalled,
    Installed,
    Starting,
    Running,
    Stopped
}
