using System.Diagnostics;
using ConfigMigration.Configuration.V60;
using Serilog;

namespace ServiceMonitor.CustomActions;

/// <summary>
/// A configured program run at a stage; the stage waits until it has finished.
/// </summary>
public class ExecutableAction : ICustomAction
{
  private readonly CustomAction _action;

  public ExecutableAction(CustomAction action)
  {
    _action = action;
  }

  public string Name => _action.Name;

  public string Description => _action.Description;

  public void Execute()
  {
    var startInfo = new ProcessStartInfo
    {
      FileName = _action.Process,
      Arguments = _action.Arguments ?? string.Empty,
      UseShellExecute = false
    };
    if (!string.IsNullOrWhiteSpace(_action.WorkingDirectory)) startInfo.WorkingDirectory = _action.WorkingDirectory;
    using var process = Process.Start(startInfo);
    process.WaitForExit();
    if (process.ExitCode != 0) Log.Warning($"Custom action '{Name}' exited with code {process.ExitCode}.");
  }
}
