namespace Grapecity.Enterprise.Scheduler.SystemListener;

internal sealed partial class CleanupListener
{
    private readonly ListenerManager _listenerManager;
}
