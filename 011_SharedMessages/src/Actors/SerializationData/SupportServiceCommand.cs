/*
 * Two commands; Install is zero, so it is the default value.
 */
namespace SharedMessages.Actors.SerializationData;

public enum SupportServiceCommand
{
    Install,
    Upgrade
}
