using Akka.Actor;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Common.Tools
{
    /// <summary>
    /// restart actor system when fatal error exist
    /// system restarting is used to make sure the scheduler is up all the time
    /// for that we need a "dead man's switch" to restart the actor system
    /// for detailed information on the idea, please refer to https://doc.akka.io/docs/akka/current/coordinated-shutdown.html#coordinated-shutdown
    /// </summary>
    public class RestartSystemTool
    {
        private RestartSystemTool()
        {
            // This constructor is private, and nothing shown calls it.
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
        }

        private static volatile int _applicationExit;

        private static CancellationToken? _stopToken;

        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            // An atomic write, so the flag is visible to IsProcessExit on any thread.
            Interlocked.Exchange(ref _applicationExit, 1);
        }

        private static bool IsProcessExit(ActorSystem system)
        {
            try
            {
                // This counts as exiting if the stop token fired, the process exit flag is set, or
                // coordinated shutdown ran with the CLR exit reason. If the check throws, a
                // restart is assumed.
                return (_stopToken?.IsCancellationRequested ?? false) || _applicationExit == 1 || CoordinatedShutdown.Get(system).ShutdownReason == CoordinatedShutdown.ClrExitReason.Instance;
            }
            catch { return false; }
        }

        /// <summary>
        /// register ctrl+c/ctrl+break/close
        /// </summary>
        public static void RegisterStop(CancellationToken stopToken, Func<ActorSystem> systemFunc)
        {
            // Only the most recent token is kept, so a second call replaces the first.
            _stopToken = stopToken;
            stopToken.Register(() =>
            {
                // The system is resolved when the token fires, not at registration, so a restarted
                // system gets the shutdown.
                var system = systemFunc();
                if (system == null) return;
                CoordinatedShutdown.Get(system).Run(CoordinatedShutdown.ClrExitReason.Instance);
            });
        }

        /// <summary>
        /// restart the actor system with actions inserted in the middle
        /// the method will only be invoked when system has been terminated
        /// </summary>
        /// <param name="preAction">post-termination action, like the managers' resource disposing</param>
        /// <param name="postAction">pre-initialization action, like the managers' reinitialization</param>
        public static async Task RestartAsync(Action preAction, Action postAction, ILogger logger, ActorSystem system)
        {
            // During process exit the system must not be brought back, so this waits for
            // termination and skips postAction.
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
                // preAction runs before waiting for termination. If it throws, the waits are
                // skipped but postAction still runs.
                preAction();
                //trying to terminate the system
                var timeout = Task.Delay(ScheduleConstants.ShutdownTimeout);
                // This waits at most ShutdownTimeout for a graceful stop, then at most
                // ShutdownTimeout again after forcing Terminate, so the worst case is about twice
                // that before the restart.
                if (await Task.WhenAny(system.WhenTerminated, timeout).ConfigureAwait(false) == timeout)
                {
                    logger.LogWarning("waiting for system shutdown timed out after {timeout}", ScheduleConstants.ShutdownTimeout);
                    logger.LogWarning("system will be forcibly terminated...");
                    timeout = Task.Delay(ScheduleConstants.ShutdownTimeout);
                    if (await Task.WhenAny(system.Terminate(), timeout).ConfigureAwait(false) == timeout)
                    {
                        logger.LogWarning("force to terminate the system timed out after {timeout}", ScheduleConstants.ShutdownTimeout);
                        logger.LogWarning("the system will be forcibly restarted...this may fail");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "actor system terminate failed");
            }

            logger.LogInformation("restart operation is about to be performed");
            // postAction runs even when termination timed out or failed, so it may start alongside
            // a system that is still alive.
            postAction();
        }
    }
}
