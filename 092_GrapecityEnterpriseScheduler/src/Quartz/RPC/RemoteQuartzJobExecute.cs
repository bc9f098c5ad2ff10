using System;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Grapecity.Enterprise.Scheduler.Common.Exceptions;
using Grapecity.Enterprise.Scheduler.Facade;

namespace Grapecity.Enterprise.Scheduler.Quartz.RPC
{
    internal class RemoteQuartzJobExecuteArguments
    {
        public string TaskId { get; set; }
        public string TaskInfo { get; set; }
        public string JobId { get; set; }
    }

    internal class RemoteQuartzJobExecuteResult
    {
        public bool Succeed { get; set; }
        public string FailCause { get; set; }
    }

    /// <summary>
    /// Runs a fired quartz job on a proxy node: an actor is deployed onto the proxy's node, raises
    /// the execute event there and answers when the handlers have finished.
    /// </summary>
    internal static class RemoteQuartzJobExecuteExtensions
    {
        public static async Task CallRemoteQuartzJobExecute(this ActorSystem system, IActorRef proxy,
            RemoteQuartzJobExecuteArguments arguments, CancellationToken token)
        {
            var props = Props.Create<RemoteQuartzJobExecuteActor>()
                .WithDeploy(Deploy.None.WithScope(new RemoteScope(proxy.Path.Root.Address)));
            var actor = system.ActorOf(props, "quartz-job-" + Guid.NewGuid().ToString("N"));
            try
            {
                var result = await actor.Ask<RemoteQuartzJobExecuteResult>(arguments, token).ConfigureAwait(false);
                if (!result.Succeed)
                    throw new QuartzSchedulerException(result.FailCause);
            }
            finally
            {
                actor.Tell(PoisonPill.Instance);
            }
        }
    }

    internal class RemoteQuartzJobExecuteActor : ReceiveActor
    {
        public RemoteQuartzJobExecuteActor()
        {
            ReceiveAsync<RemoteQuartzJobExecuteArguments>(async arguments =>
            {
                var sender = Sender;
                try
                {
                    await ((IQuartzEventTrigger)QuartzEvent.Instance).OnExecute(arguments.TaskId, arguments.TaskInfo, arguments.JobId).ConfigureAwait(false);
                    sender.Tell(new RemoteQuartzJobExecuteResult { Succeed = true });
                }
                catch (Exception e)
                {
                    sender.Tell(new RemoteQuartzJobExecuteResult { Succeed = false, FailCause = e.ToString() });
                }
            });
        }
    }
}
