/*
 * Describes a custom action with a name and description, run by a parameterless Execute.
 */
namespace ServiceMonitor.CustomActions;

public interface ICustomAction
{
  string Name { get; }
  string Description { get; }
  void Execute();
}
