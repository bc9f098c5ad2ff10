/*
 * Attaches or detaches custom actions for each system state; both calls return a registry, so they
 * can be chained.
 */
namespace ServiceMonitor.CustomActions;

public interface IActionRegistry
{
  IActionRegistry Register(SystemStates state, ICustomAction action);
  IActionRegistry Unregister(SystemStates state, ICustomAction action);
}
