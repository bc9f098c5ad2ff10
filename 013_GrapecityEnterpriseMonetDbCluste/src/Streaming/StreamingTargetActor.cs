/*
 * Runs on the target's node as the remote child of StreamingActor and turns a streamed payload
 * back into a message. A PrepareForRequestStreamingMessage records the requesting actor, the mode
 * and the recipient, resolves an IStreamingReceiver and parses the source reference. If parsing
 * succeeds, ConsumeStream runs, and its deserialized S is piped back to this actor and told to the
 * recipient. After the receiver finishes, the requester gets a RequestStreamingCompleteMessage. In
 * WaitForResponse mode, the recipient's reply of type T is relayed back, either through a new
 * stream or as a plain message. Failures at any step are forwarded to the requester as
 * AsyncFailedMessage.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming
{
    /// <summary>
    /// 远程目标Actor。负责从远端流中获取提供流的Actor地址，并发起请求。
    /// 先接收Init消息，设置<see cref="IStreamingReceiver"/>，然后接收其他消息。
    /// </summary>
    internal class StreamingTargetActor<S, T> : ReceiveActor
    {
        /// <summary>
        /// logger
        /// </summary>
        private readonly ILoggingAdapter _logger;

        /// <summary>
        /// IServiceProvider
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Token source
        /// </summary>
        private readonly CancellationTokenSource _tokenSource;

        /// <summary>
        /// active actor count
        /// </summary>
        private static int activeCount = 0;

        /// <summary>
        /// IStreamingReceiver
        /// </summary>
        private IStreamingReceiver _receiver;

        /// <summary>
        /// 流模式
        /// </summary>
        private StreamingMode _mode;

        /// <summary>
        /// 连接到接收的流的Actor
        /// </summary>
        private IActorRef _recipient;

        /// <summary>
        /// 发起请求的Actor，不一定是ReceiveActor，也可能是临时的Actor
        /// </summary>
        private IActorRef _sender;

        /// <summary>
        /// construct
        /// </summary>
        public StreamingTargetActor()
        {
            _logger = Context.GetLogger();
            // The dependency-injection provider of the actor system; each request resolves its own
            // IStreamingReceiver from it.
            _serviceProvider = Akka.DependencyInjection.ServiceProvider.For(Context.System).Provider;
            _tokenSource = new CancellationTokenSource();

            Receives();
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        private void Receives()
        {
            Receive<PrepareForRequestStreamingMessage>(prepare =>
            {
                //消息可能来自本地或者远端
                var target = Sender; var self = Self;
                // These fields are set only here, so every later handler depends on the prepare
                // message arriving first. The requester is the actor that piped it here.
                _sender = target;
                _mode = prepare.Mode;
                _recipient = prepare.Recipient;

                //请求参数中的资源
                //初始化配置的接收器
                _receiver = _serviceProvider.GetRequiredService<IStreamingReceiver>();
                // InitReceiver must run before ParseSourceRef.
                _receiver.InitReceiver(Context);

                //解析传送过来的SourceRef
                var sourceStreamAsync = _receiver.ParseSourceRef(prepare.SourceRef, this._tokenSource.Token);

                // If parsing fails, a Status.Failure arrives here instead and is forwarded to the
                // requester.
                sourceStreamAsync.PipeTo(self, success: () => new RequestStreamingAckMessage());
            });

            Receive<RequestStreamingAckMessage>(_ =>
            {
                var self = Self;
                // The deserialized S is piped to this actor as it is and reaches the S handler
                // below. An exception becomes an AsyncFailedMessage.
                ConsumeStream().PipeTo(self, self,
                    m => m, exception =>
                    {
                        return CatchAsyncFailed(new AsyncFailedMessage()
                        {
                            Failure = exception,
                            Step = $"{nameof(Receive)}<{nameof(RequestStreamingAckMessage)}>"
                        });
                    });
            });

            Receive<AsyncFailedMessage>(message =>
            {
                _logger.Error(message.Failure, "[PushTo] Streaming receiver actor {self} detects failure on step {step}", Self.Path, message.Step);
                // Forward keeps the current sender while passing the failure to the requester.
                _sender.Forward(message);
            });

            //失败了，退出
            Receive<Status.Failure>(failure =>
            {
                _logger.Error(failure.Cause, "[PushTo] Streaming receiver actor {self} detects Status.Failure", Self.Path);
                _sender.Forward(new AsyncFailedMessage()
                {
                    Failure = failure.Cause,
                    Step = $"{nameof(Receive)}<{nameof(Status.Failure)}>"
                });
            });

            //成功了，退出
            Receive<S>(payload =>
            {
                //等待回应，拿到结果再发送回应
                if (_mode.WaitForResponse)
                {
                    // The payload is told from this actor, so the recipient's reply of type T
                    // comes back here and is handled by the T handler.
                    _recipient?.Tell(payload);
                }
                //不等待回应，需要在新的线程处理结果
                else
                {
                    // The reply is addressed to mode.Sender instead, so any answer bypasses this
                    // actor.
                    _recipient?.Tell(payload, _mode.Sender);
                }
                // Not awaited. The receiver is closed and the requester told once the stream has
                // been fully received.
                WaitForComplete();
            });

            Receive<T>(p => _mode.WaitForResponse, response =>
            {
                var context = Context; var self = Self;
                //需要双向，那么把结果传回去
                if (_mode.TwoWay)
                {
                    // In TwoWay mode, the reply is streamed back to the requester with PushTo
                    // under this actor's token. A failure is logged and returned as an
                    // AsyncFailedMessage.
                    context.PushTo(_sender, response, _tokenSource.Token).PipeTo(self, self, success: null, exception =>
                    {
                        return CatchAsyncFailed(new AsyncFailedMessage()
                        {
                            Failure = exception,
                            Step = $"{nameof(Receive)}<{nameof(T)}>"
                        });
                    });
                }
                else
                {
                    //不需要回应
                    _sender.Tell(response);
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
            //此处没必要考虑null，因为foreach里面无法序列化null
            return model == typeof(object) || model.IsAbstract || model.IsInterface;
        }

        private async Task<S> ConsumeStream()
        {
            var watch = Context;
            S payload = default;
            //切换到线程池的线程
            await TaskScheduler.Default.SwitchTo(alwaysYield: true);
            // After switching to a thread-pool thread, the callback deserializes a single S from
            // the whole stream. If the callback never runs, default(S) is returned. Whether a type
            // name is read follows the same rule as on the sending side.
            await _receiver.ConsumeStreamAsync(stream =>
            {
                payload = stream.Deserialize<S>(handleTypeName: this.NeedAttchTypeName());
                return Task.CompletedTask;
            })
                .ConfigureAwait(false);
            return payload;
        }
        private async Task WaitForComplete()
        {
            var self = Self;
            try
            {
                //等待结果接收完
                await _receiver.ReceiveCompleted().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                self.Tell(CatchAsyncFailed(new AsyncFailedMessage()
                {
                    Failure = e,
                    Step = $"{nameof(WaitForComplete)}"
                }));
            }
            finally
            {
                _receiver.Close();
                // The requester gets the completion message even when waiting failed, after that
                // failure has been sent to this actor.
                _sender.Tell(new RequestStreamingCompleteMessage());
            }
        }

        /// <summary>
        /// 失败兜底
        /// </summary>
        /// <param name="failed"></param>
        /// <returns></returns>
        private AsyncFailedMessage CatchAsyncFailed(AsyncFailedMessage failed)
        {
            _logger.Warning("[PushTo] receive [AsyncFailedMessage] on step: {step}, message: {message}. [StreamingTargetActor] may have stopped, and the message will be delivered to DeadLetters",
                failed?.Step, failed?.Failure?.Message);
            return failed;
        }
        protected override void PreStart()
        {
            _logger.Debug("[PushTo] Streaming receiver actor {self} has started, the number of currently active actors is {count}", Self.Path,
                Interlocked.Increment(ref activeCount));
            base.PreStart();
        }
        protected override void PostStop()
        {
            _logger.Debug("[PushTo] Streaming receiver actor {self} has stopped, the number of currently active actors is {count}", Self.Path,
                    Interlocked.Decrement(ref activeCount));
            // Cancelling aborts a parse still in progress. The receiver is then closed, with a
            // failure only logged, so base.PostStop still runs.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            //如果Init成功，退出阶段Receiver可能还未关闭，需要关闭它
            if (_receiver != null)
            {
                try
                {
                    _receiver.Close();
                }
                catch (Exception e)
                {
                    _logger.Warning(e, "close receiver failed");
                }
            }
            base.PostStop();
        }
    }
}
