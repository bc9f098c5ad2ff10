// Copy of Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.StreamingActor (013) in the scheduler namespace.
using Akka.Actor;
using Akka.Event;
using Akka.Streams;
using Grapecity.Enterprise.Scheduler.Extensions;
using Grapecity.Enterprise.Scheduler.Common.Tools;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    /// <summary>
    /// Actor实例
    /// </summary>
    /// <typeparam name="S"></typeparam>
    /// <typeparam name="T"></typeparam>
    internal class StreamingActor<S, T> : ReceiveActor
    {
        /// <summary>
        /// 初始状态
        /// </summary>
        const int INITIATED = 0;

        /// <summary>
        /// 完成状态
        /// </summary>
        const int COMPLETED = 1;

        /// <summary>
        /// 流的状态，防止Task被并发地设置结果
        /// </summary>
        private int status = INITIATED;

        /// <summary>
        /// logger
        /// </summary>
        private readonly ILoggingAdapter _logger;

        private readonly TaskCompletionSource<T> _result;

        private readonly Action _unregister;

        private readonly Action _onStop;

        private readonly StreamingMode _mode;

        private readonly StreamingInfo<S> _info;

        private readonly CancellationTokenSource _tokenSource;

        private IActorRef _remoteActor;

        private IStreamingSender _sender;

        /// <summary>
        /// active actor count
        /// </summary>
        private static int activeCount = 0;

        /// <summary>
        /// 指定一个消息回复
        /// </summary>
        /// <param name="result"></param>
        /// <param name="info"></param>
        /// <param name="unregister"></param>
        /// <param name="onStop"></param>
        /// <param name="mode"></param>
        public StreamingActor(TaskCompletionSource<T> result, StreamingInfo<S> info,
            Action unregister, Action onStop, StreamingMode mode)
        {
            _logger = Context.GetLogger();

            _result = result;
            _unregister = unregister;
            _onStop = onStop;

            _mode = mode;
            _info = info;

            _result.Task.ContinueWith(e =>
            {
                if (!e.IsCompletedSuccessfully)
                {
                    _tokenSource?.Cancel();
                }
                _unregister();
            });

            _tokenSource = new CancellationTokenSource();

            Receives();
            Initialize(info, mode);
        }
        protected override void PreStart()
        {
            _logger.Debug("[PushTo] Streaming sender actor {self} has started, the number of currently active actors is {count}", this.Self.Path,
                Interlocked.Increment(ref activeCount));
            base.PreStart();
        }

        protected override void PostStop()
        {
            _logger.Debug("[PushTo] Streaming sender actor {self} has stopped, the number of currently active actors is {count}", this.Self.Path,
                    Interlocked.Decrement(ref activeCount));
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            //如果Init成功，退出阶段Receiver可能还未关闭，需要关闭它
            if (_sender != null)
            {
                try
                {
                    _sender.Close();
                }
                catch (Exception e)
                {
                    _logger.Warning(e, "close sender failed");
                }
            }
            base.PostStop();

            try
            {
                _onStop?.Invoke();
            }
            catch
            {
                //ignore
            }
        }

        protected override SupervisorStrategy SupervisorStrategy()
        {
            return new OneForOneStrategy(e =>
            {
                if (Interlocked.Exchange(ref this.status, COMPLETED) == INITIATED)
                {
                    this._result.TrySetException(e);
                }
                return Directive.Stop;
            });
        }

        /// <summary>
        /// 指定目标
        /// </summary>
        /// <param name="info"></param>
        /// <param name="mode"></param>
        private void Initialize(StreamingInfo<S> info, StreamingMode mode)
        {
            var targetAddress = info.Target.Path.Root.Address;
            _remoteActor = Context.ActorOf(Props.Create<StreamingTargetActor<S, T>>()
                 .WithDeploy(Deploy.None.WithScope(new RemoteScope(targetAddress))), "remote-streaming-receiver");
            Context.Watch(_remoteActor);

            var serviceProvider = Akka.DependencyInjection.ServiceProvider.For(Context.System).Provider;
            var sender = serviceProvider.GetRequiredService<IStreamingSender>();
            _sender = sender;
            sender.InitSender(Context);

            var self = Self;

            sender.GenerateSourceRef(this._tokenSource.Token).PipeTo(_remoteActor, self,
                sourceRef => new PrepareForRequestStreamingMessage()
                {
                    Recipient = info.Target,
                    SourceRef = sourceRef,
                    Mode = mode
                });

            self.Tell(new RequestStreamingAckMessage());
        }

        private void Receives()
        {
            Receive<RequestStreamingAckMessage>(_ =>
            {
                this.ProductStream();
            });

            Receive<RequestStreamingCompleteMessage>(_ =>
            {
                _sender.Close();
                //不等待结果，提前把Task设置结果并解除监控
                //除非等待结果，否则拿不到远端异常
                if (!_mode.WaitForResponse)
                {
                    Context.Unwatch(_remoteActor);
                    if (Interlocked.Exchange(ref this.status, COMPLETED) == INITIATED)
                    {
                        _result.TrySetResult(default);
                    }
                }
            });

            Receive<Terminated>(
                t => t.ActorRef.Equals(_remoteActor),
                t =>
                {
                    if (Interlocked.Exchange(ref this.status, COMPLETED) == INITIATED)
                    {
                        _result.TrySetException(
                        new StreamingActorRefExcetion($"remote actor {t.ActorRef} stopped unexpectedly due to {TerminatedInterpreter.Explanation(t)}"));
                    }

                    Context.Unwatch(_remoteActor);
                });

            Receive<AsyncFailedMessage>(message =>
            {
                if (Interlocked.Exchange(ref this.status, COMPLETED) == INITIATED)
                {
                    this._result.TrySetException(message.Failure);
                }
            });

            Receive<Status.Failure>(failure =>
            {
                if (Interlocked.Exchange(ref this.status, COMPLETED) == INITIATED)
                {
                    this._result.TrySetException(failure.Cause);
                }
            });


            Receive<T>(t => _mode.WaitForResponse, t =>
            {
                Context.Unwatch(_remoteActor);
                if (Interlocked.Exchange(ref this.status, COMPLETED) == INITIATED)
                {
                    _result.TrySetResult(t);
                }
            });
        }

        /// <summary>
        /// 是否为派生类：抽象类、接口、object
        /// </summary>
        /// <returns></returns>
        private bool NeedAttchTypeName()
        {
            var model = typeof(S);
            return model == typeof(object) || model.IsAbstract || model.IsInterface;
        }

        /// <summary>
        /// 产出流
        /// </summary>
        /// <returns></returns>
        private async Task ProductStream()
        {
            try
            {
                await _sender.ProductStreamAsync(stream =>
                {
                    stream.Serialize(this._info.Payload, this.NeedAttchTypeName());
                    return Task.CompletedTask;
                })
                .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                if (Interlocked.Exchange(ref this.status, COMPLETED) == INITIATED)
                {
                    this._result.TrySetException(e);
                }
            }
            finally
            {
                try
                {
                    //完成后告诉自己
                    await _sender.SendCompleted().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    if (Interlocked.Exchange(ref this.status, COMPLETED) == INITIATED)
                    {
                        this._result.TrySetException(e);
                    }
                }
            }

        }
    }
}
