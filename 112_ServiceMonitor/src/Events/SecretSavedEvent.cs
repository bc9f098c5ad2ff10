/*
 * A field-less event class: an instance carries nothing beyond its type.
 */
namespace ServiceMonitor.Events
{
    public class SecretSavedEvent
    {
        public SecretSavedEvent(){}
    }
}
