/*
 * Restarts an actor system while telling a deliberate application stop apart from a restart.
 * RegisterStop records the stop token and, when it fires, runs coordinated shutdown with the
 * CLR-exit reason. RestartAsync first checks IsProcessExit: when stopping, it only waits for
 * termination. Otherwise it runs preAction, waits a bounded time for termination, forces Terminate
 * if needed, and then runs postAction. All state is static and shared by every caller.
 */
using Akka.Actor;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;

internal class RestartSystemTool
{
    /// <summary>
    /// Set to 1 by the process-exit handler; volatile so that later reads see it without locks.
    /// </summary>
    private static volatile int _applicationExit;
    private static CancellationToken? _stopToken;

    private RestartSystemTool()
    {
        AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
    }

    private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
    {
        Interlocked.Exchange(ref _applicationExit, 1);
    }

    private static bool IsProcessExit(ActorSystem system)
    {
        try
        {
            // Any of the three signals means the application is stopping; an exception while
            // checking counts as not stopping, so a restart is attempted.
            return (_stopToken?.IsCancellationRequested ?? false)
                   || _applicationExit == 1
                   || CoordinatedShutdown.Get(system).ShutdownReason == CoordinatedShutdown.ClrExitReason.Instance;
        }
        catch
        {
            return false;
        }
    }

    public static void RegisterStop(CancellationToken stopToken,Func<ActorSystem> systemFunc)
    {
        _stopToken = stopToken;
        stopToken.Register(() =>
        {
            // systemFunc is called when the token fires, so shutdown targets whichever system is
            // current then; the CLR-exit reason also makes IsProcessExit return true.
            CoordinatedShutdown.Get(systemFunc()).Run(CoordinatedShutdown.ClrExitReason.Instance);
        });
    }

    public static async Task RestartAsync(Action preAction, Action postAction, ILogger logger, ActorSystem system)
    {
        if (IsProcessExit(system))
        {
            logger.LogWarning("application is stopping, silently shutting down the system...");
            await system.WhenTerminated.ConfigureAwait(false);
            AppDomain.CurrentDomain.ProcessExit -= CurrentDomain_ProcessExit;
            return;
        }
        
        logger.LogWarning("actor system will be restarted, wait for the termination of the system");
        
        try
        {
            preAction();
            // Each wait is bounded by ShutdownTimeout, so with 60 seconds postAction can start up
            // to about 120 seconds after preAction.
            var timeout = Task.Delay(ClusterConstants.ShutdownTimeout);
            var whenTerminated = system.WhenTerminated;
            if (await Task.WhenAny(whenTerminated, timeout).ConfigureAwait(false) == timeout)
            {
                logger.LogWarning("waiting for system shutdown timed out after {timeout}",ClusterConstants.ShutdownTimeout);
                logger.LogWarning("system will be forcibly terminated...");
                
                timeout = Task.Delay(ClusterConstants.ShutdownTimeout);
                if (await Task.WhenAny(system.Terminate(), timeout).ConfigureAwait(false) == timeout)
                {
                    logger.LogWarning("force to terminate the system timed out after {timeout}",ClusterConstants.ShutdownTimeout);
                    logger.LogWarning("the system will be forcibly restarted...this may fail");
                }
            }
        }
        catch (Exception ex)
        {
            // Failures from preAction or from termination are only logged; postAction still runs.
            logger.LogError(ex, "actor system terminate failed");
        }

        logger.LogInformation("restart operation is about to be performed");

        postAction();
    }
}
