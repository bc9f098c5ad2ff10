using System.Diagnostics;
using System.Net.Http;
using Serilog;
using ServiceMonitor.Utils;

namespace ServiceMonitor
{
    /// <summary>
    /// Whether a service's process is alive.
    /// </summary>
    public enum ServiceStatus
    {
        Start,
        Dead
    }

    /// <summary>
    /// One service's child process: started from its start info with its settings as environment
    /// variables, restarted when it dies unexpectedly (up to TryRestartCount times, -1 for no limit)
    /// or when its health check keeps failing, and stopped on request.
    /// </summary>
    public class ControledService
    {
        private readonly object _locker = new object();
        private CancellationTokenSource _backgroundTasks = new CancellationTokenSource();
        private int _restartCount;

        public ControledService(ServiceProcessStartInfo config)
        {
            Config = config;
        }

        public ServiceProcessStartInfo Config { get; }

        public Process Process { get; private set; }

        public ServiceStatus Status { get; private set; } = ServiceStatus.Dead;

        public ControledServiceStatus State { get; private set; } = ControledServiceStatus.Stopped;

        /// <summary>
        /// Set when the service was stopped on request, so its exit does not cause a restart.
        /// </summary>
        public bool IsManuallyStopped { get; set; }

        /// <summary>
        /// Starts the process. Returns this, or null when the process could not be started; a
        /// disabled service is returned without a process.
        /// </summary>
        public ControledService Start()
        {
            if (Config.Disabled)
            {
                Log.Information($"Service '{Config.Name}' is disabled.");
                return this;
            }
            try
            {
                Launch();
                return this;
            }
            catch (Exception e)
            {
                Log.Error(e, $"Start service '{Config.Name}' failed.");
                return null;
            }
        }

        private void Launch()
        {
            lock (_locker)
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = ResolveCommand(Config.Command),
                    Arguments = string.IsNullOrEmpty(Config.Assembly) ? Config.Arguments : $"\"{Config.Assembly}\" {Config.Arguments}".TrimEnd(),
                    WorkingDirectory = ResolveWorkingDirectory(Config.WorkingDirectory),
                    UseShellExecute = false,
                    RedirectStandardOutput = Config.RedirectOutputOfService,
                    RedirectStandardError = Config.RedirectOutputOfService,
                };
                foreach (var variable in Config.EnvironmentVariables)
                {
                    if (variable.Value != null) startInfo.Environment[variable.Key] = variable.Value;
                }

                var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
                if (Config.RedirectOutputOfService)
                {
                    process.OutputDataReceived += (s, e) => { if (e.Data != null) Log.Information($"[{Config.Name}] {e.Data}"); };
                    process.ErrorDataReceived += (s, e) => { if (e.Data != null) Log.Error($"[{Config.Name}] {e.Data}"); };
                }
                process.Exited += OnExited;
                process.Start();
                if (Config.RedirectOutputOfService)
                {
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                }

                Process = process;
                Status = ServiceStatus.Start;
                IsManuallyStopped = false;
                Log.Information($"Service '{Config.Name}' started (pid {process.Id}): {startInfo.FileName} {startInfo.Arguments}");

                if (Config.HealthCheckEnabled && !string.IsNullOrEmpty(Config.HealthCheckUrl))
                {
                    State = ControledServiceStatus.Starting;
                    var token = _backgroundTasks.Token;
                    Task.Run(() => HealthCheckAsync(process, token), token);
                }
                else
                {
                    State = ControledServiceStatus.Running;
                }
            }
        }

        /// <summary>
        /// A command holding a path is relative to the monitor's folder; a bare name is looked up
        /// on the PATH.
        /// </summary>
        private static string ResolveCommand(string command)
        {
            if (string.IsNullOrEmpty(command) || Path.IsPathRooted(command) || !command.Contains('/') && !command.Contains('\\')) return command;
            return Path.GetFullPath(command);
        }

        /// <summary>
        /// Each service lives in a folder beside the monitor's own.
        /// </summary>
        private static string ResolveWorkingDirectory(string workingDirectory)
        {
            if (string.IsNullOrEmpty(workingDirectory)) return Directory.GetCurrentDirectory();
            return Path.IsPathRooted(workingDirectory) ? workingDirectory : Path.GetFullPath(Path.Combine("..", workingDirectory));
        }

        private void OnExited(object sender, EventArgs e)
        {
            var process = (Process)sender;
            lock (_locker)
            {
                if (!ReferenceEquals(process, Process)) return;
                Status = ServiceStatus.Dead;
                State = ControledServiceStatus.Stopped;
            }
            int exitCode;
            try { exitCode = process.ExitCode; } catch { exitCode = -1; }

            if (IsManuallyStopped || Monitor.IsStopping)
            {
                Log.Information($"Service '{Config.Name}' exited with code {exitCode}.");
                return;
            }

            Log.Warning($"Service '{Config.Name}' exited unexpectedly with code {exitCode}.");
            if (Config.TryRestartCount >= 0 && _restartCount >= Config.TryRestartCount)
            {
                Log.Error($"Service '{Config.Name}' is not restarted again after {_restartCount} restarts.");
                return;
            }
            _restartCount++;
            var token = _backgroundTasks.Token;
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(1), token);
                if (IsManuallyStopped || Monitor.IsStopping) return;
                Log.Information($"Restarting service '{Config.Name}' (restart {_restartCount}).");
                Start();
            }, token);
        }

        private async Task HealthCheckAsync(Process process, CancellationToken token)
        {
            var url = Config.HealthCheckUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase)
                ? Config.HealthCheckUrl
                : Config.Urls.Split(',', ';')[0].Replace("*", "localhost").Replace("+", "localhost").TrimEnd('/') + "/" + Config.HealthCheckUrl.TrimStart('/');
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            int failures = 0;
            while (!token.IsCancellationRequested && !process.HasExited)
            {
                await Task.Delay(TimeSpan.FromMinutes(Math.Max(Config.HealthCheckInterval, 1)), token);
                bool healthy;
                try { healthy = (await client.GetAsync(url, token)).IsSuccessStatusCode; }
                catch (Exception) when (!token.IsCancellationRequested) { healthy = false; }

                if (healthy)
                {
                    failures = 0;
                    State = ControledServiceStatus.Running;
                    continue;
                }
                failures++;
                Log.Warning($"Health check of service '{Config.Name}' at {url} failed ({failures}/{Config.HealthCheckMaxRetryCount}).");
                if (failures >= Config.HealthCheckMaxRetryCount)
                {
                    // Killing the process lets the exit handler restart it.
                    Log.Error($"Service '{Config.Name}' is not healthy, killing it.");
                    try { process.Kill(true); } catch (Exception e) { Log.Error(e, $"Kill service '{Config.Name}' failed."); }
                    return;
                }
            }
        }

        public void CancelAllBackgroundTasks()
        {
            lock (_locker)
            {
                _backgroundTasks.Cancel();
                _backgroundTasks = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Stops the process and its children. Returns true when no process of this service is left
        /// running; with waitForExit false it does not wait for the exit.
        /// </summary>
        public bool Stop(bool waitForExit = true)
        {
            IsManuallyStopped = IsManuallyStopped || !Monitor.IsStopping;
            CancelAllBackgroundTasks();
            var process = Process;
            if (process == null) return true;
            try
            {
                if (process.HasExited) return true;
                Log.Information($"Stopping service '{Config.Name}' (pid {process.Id}).");
                process.Kill(true);
                if (!waitForExit) return true;
                return process.WaitForExit(10000);
            }
            catch (InvalidOperationException)
            {
                // The process is already gone.
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, $"Stop service '{Config.Name}' failed.");
                return false;
            }
        }
    }
}
