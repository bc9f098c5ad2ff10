/*
 * Defines the lifecycle states, whose numeric values rise in lifecycle order, and a state machine
 * that exposes and changes the current state.
 */
namespace ServiceMonitor.CustomActions;

public enum SystemStates
{
  SystemInitializing        = 10,
  BeforeStartingServices    = 100,
  AfterServicesStarted      = 200,
  BeforeStoppingServices    = 300,
  AfterServicesStopped      = 400
}

public interface IFSM
{
  SystemStates CurrentState { get; }
  void ChangeState(SystemStates newState);
}
