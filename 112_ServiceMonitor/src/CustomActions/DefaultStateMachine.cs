using Serilog;

namespace ServiceMonitor.CustomActions;

/// <summary>
/// Runs the actions registered for a state, in registration order, when the machine enters it.
/// A failing action is logged and the others still run.
/// </summary>
public class DefaultStateMachine : IFSM, IActionRegistry
{
  private readonly Dictionary<SystemStates, List<ICustomAction>> _actions = new();
  private readonly object _locker = new();

  public DefaultStateMachine(SystemStates initialState)
  {
    CurrentState = initialState;
  }

  public SystemStates CurrentState { get; private set; }

  public void ChangeState(SystemStates newState)
  {
    List<ICustomAction> actions;
    lock (_locker)
    {
      CurrentState = newState;
      actions = _actions.TryGetValue(newState, out var list) ? list.ToList() : new List<ICustomAction>();
    }
    foreach (var action in actions)
    {
      try
      {
        Log.Information($"Executing custom action '{action.Name}' at stage {newState}.");
        action.Execute();
      }
      catch (Exception e)
      {
        Log.Error(e, $"Custom action '{action.Name}' failed at stage {newState}.");
      }
    }
  }

  public IActionRegistry Register(SystemStates state, ICustomAction action)
  {
    lock (_locker)
    {
      if (!_actions.TryGetValue(state, out var list)) _actions[state] = list = new List<ICustomAction>();
      list.Add(action);
    }
    return this;
  }

  public IActionRegistry Unregister(SystemStates state, ICustomAction action)
  {
    lock (_locker)
    {
      if (_actions.TryGetValue(state, out var list)) list.Remove(action);
    }
    return this;
  }
}
