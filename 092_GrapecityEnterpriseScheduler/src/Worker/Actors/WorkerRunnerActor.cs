using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Streaming;
using Grapecity.Enterprise.Scheduler.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Worker;
using Grapecity.Enterprise.Scheduler.Schedule.Actors;
using Grapecity.Enterprise.Scheduler.Worker.Messages.Internals;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Scheduler.Worker.Actors
{
    /// <summary>
    /// Runs one task on the worker node with a new <see cref="IWorkerTaskRunner"/>. The payload is
    /// bound first when the runner takes one (<see cref="IPayloadBinding{T}"/>). A succeeded runner
    /// that supports streams first reports its result as <see cref="WorkerTaskActor.UpstreamTransporting"/>
    /// and then pushes its stream to the actor named in <see cref="BeginToTransportStreamMessage"/>;
    /// otherwise the result goes up as a <see cref="CompleteTaskMessage"/>. The actor stops after
    /// either.
    /// </summary>
    internal class WorkerRunnerActor : ReceiveActor
    {
        private readonly ILoggingAdapter _logger;
        private readonly IServiceScope _scope;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private IWorkerTaskRunner _runner;
        private TaskSimpleRequestMessage _task;
        private IStreamingSender _sender;

        public WorkerRunnerActor(TaskRunnerRegistry registry, IServiceProvider serviceProvider)
        {
            _logger = Context.GetLogger();
            _scope = serviceProvider.CreateScope();
            _runner = registry.Constructor.Generate<IWorkerTaskRunner>(_scope.ServiceProvider);

            Receive<RunTaskMessage>(p => _task == null, p =>
            {
                _task = p.Task;
                var self = Self;
                Run(p.Task, _cancellation.Token).PipeTo(self, null, r => r,
                    e => e is OperationCanceledException && _cancellation.IsCancellationRequested
                        ? p.Task.CreateCancelResponse()
                        : p.Task.CreateFailResponse(new TaskError { Message = e.Message, Exception = e.ToString() }));
            });

            Receive<TaskResponseMessage>(response =>
            {
                if (response.Succeeded && _runner is ISupportStreams)
                {
                    response.State[WorkerExecutorActor.HasStreamKey] = true;
                    Context.Parent.Tell(new WorkerTaskActor.UpstreamTransporting { Result = response });
                    return;
                }
                Context.Parent.Tell(new CompleteTaskMessage { Result = response });
                Self.Tell(PoisonPill.Instance);
            });

            Receive<BeginToTransportStreamMessage>(begin =>
            {
                var sender = Akka.DependencyInjection.ServiceProvider.For(Context.System).Provider.GetRequiredService<IStreamingSender>();
                _sender = sender;
                sender.InitSender(Context);
                var self = Self;
                var parent = Context.Parent;
                var taskId = begin.TaskID;
                var streams = (ISupportStreams)_runner;
                var token = _cancellation.Token;
                sender.GenerateSourceRef(token).PipeTo(begin.DownStreamActor, self,
                    sourceRef => new PrepareForRequestStreamingMessage { Recipient = begin.DownStreamActor, SourceRef = sourceRef });
                Task.Run(async () =>
                {
                    try
                    {
                        await sender.ProductStreamAsync(stream => streams.ResponseTo(stream, token)).ConfigureAwait(false);
                    }
                    finally
                    {
                        await sender.SendCompleted().ConfigureAwait(false);
                        parent.Tell(new WorkerTaskActor.UpstreamTransportComplete { TaskID = taskId }, self);
                    }
                }).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        _logger.Error(t.Exception, "transport the result stream of task <{taskId}> failed", taskId);
                }, TaskScheduler.Default);
            });

            Receive<EndToTransportStreamMessage>(_ => Self.Tell(PoisonPill.Instance));

            Receive<CancelTaskMessage>(_ =>
            {
                _logger.Debug("[WorkerRunnerActor] cancel the task <{taskId}>", _task?.ID);
                _cancellation.Cancel();
                Self.Tell(PoisonPill.Instance);
            });
        }

        public static Props Props(TaskRunnerRegistry registry, IServiceProvider serviceProvider)
            => Akka.Actor.Props.Create(() => new WorkerRunnerActor(registry, serviceProvider));

        private async Task<TaskResponseMessage> Run(TaskSimpleRequestMessage task, CancellationToken token)
        {
            await TaskScheduler.Default.SwitchTo(true);
            BindPayload(task);
            return await _runner.RunAsync(task, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Converts the task payload into the runner's payload type.
        /// </summary>
        private void BindPayload(TaskSimpleRequestMessage task)
        {
            var binding = _runner.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPayloadBinding<>));
            if (binding == null || task.Payload == null)
                return;
            var payloadType = binding.GetGenericArguments()[0];
            binding.GetProperty(nameof(IPayloadBinding<object>.Payload))!
                .SetValue(_runner, JObject.FromObject(task.Payload).ToObject(payloadType));
        }

        protected override void PostStop()
        {
            _cancellation.Cancel();
            _sender?.Close();
            try
            {
                _runner?.Dispose();
            }
            catch (Exception e)
            {
                _logger.Error(e, "runner dispose failed");
            }
            _runner = null;
            _scope.Dispose();
            base.PostStop();
        }
    }
}
