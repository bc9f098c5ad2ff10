/*
 * Sends bytes written by local code to a remote peer as an Akka SourceRef, joined through a
 * System.IO.Pipelines Pipe. InitSender supplies the actor context; GenerateSourceRef creates the
 * pipe, a completion source and a materializer, starts a graph that reads the pipe into a stream
 * reference, and returns that reference; ProductStreamAsync gives the pipe writer to a callback.
 * Two flags, each moved from 0 to 1 at most once per run, ensure the read and write halves are
 * completed once. Reset recycles the pipe for another run; Close ends the object for good.
 */
using System;
using System.Buffers;
using System.IO;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;
using Akka;
using Akka.Actor;
using Akka.IO;
using Akka.Serialization;
using Akka.Streams;
using Akka.Streams.Dsl;
using Akka.Streams.IO;
using Akka.Util;
using Grapecity.Enterprise.Scheduler.Common.Streaming.Configuration;
using Grapecity.Enterprise.Scheduler.Common.Streaming.Exceptions;
using Grapecity.Enterprise.Scheduler.Common.Tools;
using Grapecity.Enterprise.Scheduler.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    internal class StreamingSenderImpl : IStreamingSenderScope
    {
        /// <summary>
        /// Each pair shares the values 0 and 1; a flag starts at 0 and is moved to 1 once.
        /// </summary>
        private const int
            STATE_OPEN = 0,
            STATE_CLOSE = 1,
            STATE_START = 0,
            STATE_STOP = 1;

        /// <summary>
        /// Created on the first GenerateSourceRef and reused across Reset calls unless resetting
        /// fails.
        /// </summary>
        private Pipe _pipe;

        private readonly ILogger _logger;

        private readonly StreamingSenderConfig _config;

        private IActorContext _context;

        /// <summary>
        /// Becomes STATE_STOP once the pipe writer has been completed.
        /// </summary>
        private volatile int _writeComplete = STATE_OPEN;

        /// <summary>
        /// Becomes STATE_STOP once the graph has finished reading, successfully or not.
        /// </summary>
        private volatile int _readComplete = STATE_OPEN;

        private volatile int _closed = STATE_OPEN;

        /// <summary>
        /// Replaced at each GenerateSourceRef; completes true on a clean read and faults on a read
        /// error.
        /// </summary>
        private TaskCompletionSource<bool> _ioCompletionSource;

        private ActorMaterializer _materializer;

        /// <summary>
        /// Callers may only ask for this after GenerateSourceRef has started a run.
        /// </summary>
        public Task SendCompleted()
        {
            if (_ioCompletionSource == null)
            {
                throw new SendNotStartException();
            }

            return _ioCompletionSource.Task;
        }

        public StreamingSenderImpl(ILogger<IStreamingSender> logger,
            IOptions<StreamingSenderConfig> config)
        {
            _logger = logger;
            _config = config.Value;
            _logger.LogDebug("[IStreamingSender] Construct StreamingSender with configuration: {config}",
                _config);
        }

        public void Close()
        {
            // The compare-and-exchange lets only the first call act; later calls do nothing.
            if (Interlocked.CompareExchange(ref _closed, STATE_CLOSE, STATE_OPEN) == STATE_OPEN)
            {
                DebugInfo(nameof(Close));
                ClosePipe();
                _materializer?.Shutdown();
            }
        }

        /// <summary>
        /// Waits for the current run to end, then reuses the pipe, or drops it so the next run
        /// builds a new one.
        /// </summary>
        public async Task Reset()
        {
            CheckIfClosed();
            
            // WhenAny never throws, so a faulted run still lets the reset proceed.
            if(_ioCompletionSource != null)
                await Task.WhenAny(_ioCompletionSource.Task);
            
            try
            {
                // Pipe.Reset throws while a half is still open, so it is retried. Retry counts 1
                // to 10 each wait 100 ms; the 11th failure rethrows, about one second in total.
                int retry = 0;
                while (true)
                {
                    try
                    {
                        ResetPipe();
                        break;
                    }
                    catch (InvalidOperationException)
                    {
                        if (++retry > 10)
                            throw;

                        await Task.Delay(100).ConfigureAwait(false);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // Gives up on the pipe: open halves are completed and the field is cleared so
                // InitResource builds a fresh one.
                try
                {
                    ClosePipe();
                }
                finally
                {
                    _pipe = null;
                }
            }

            ResetFlags();
        }

        private void ResetPipe()
        {
            _pipe?.Reset();
        }

        /// <summary>
        /// Completes only halves whose flag is still open but leaves the flags unchanged.
        /// </summary>
        private void ClosePipe()
        {
            if (_pipe != null)
            {
                if (_writeComplete == STATE_OPEN)
                    _pipe.Writer.Complete();

                if (_readComplete == STATE_OPEN)
                    _pipe.Reader.Complete();
            }
        }

        private void ResetFlags()
        {
            Interlocked.Exchange(ref _writeComplete, STATE_OPEN);
            Interlocked.Exchange(ref _readComplete, STATE_OPEN);
        }

        /// <summary>
        /// Completes once the stream reference has been materialized, not when the data has been
        /// sent; SendCompleted reports that.
        /// </summary>
        public async Task<ISourceRef<byte[]>> GenerateSourceRef(CancellationToken token = default)
        {
            using var diagnostic = new ConcurrentDiagnostic(_logger, nameof(GenerateSourceRef));

            CheckIfClosed();
            
            DebugInfo(nameof(GenerateSourceRef));

            InitResource();

            await TaskScheduler.Default.SwitchTo(true);
            
            CancellationTokenRegistration? registration = null;
            // The remote side must subscribe within SubscriptionTimeout seconds.
            Sink<byte[], Task<ISourceRef<byte[]>>> sinkRef = StreamRefs.SourceRef<byte[]>()
                .AddAttributes(StreamRefAttributes.CreateSubscriptionTimeout(
                    TimeSpan.FromSeconds(_config.SubscriptionTimeout.Value)));

            // leaveOpen false, so when Akka closes the input stream the pipe reader is completed.
            Source<byte[], NotUsed> newSource = StreamConverters.FromInputStream(() => _pipe.Reader.AsStream(false))
                .WatchTermination((result, task) =>
                {
                    // The result task is the IOResult of reading the pipe, not the overall
                    // termination task.
                    result.ContinueWith((t) =>
                    {
                        // cancel callback must generally run inside of the scheduler context
                        registration?.Dispose();
                        
                        // Skipped if Recover already reported a downstream failure.
                        if (Interlocked.CompareExchange(ref _readComplete, STATE_STOP, STATE_OPEN) == STATE_OPEN)
                        {
                            IOResult ioResult;
                            if (t.IsCompletedSuccessfully)
                                ioResult = t.Result;
                            else
                                ioResult = IOResult.Failed(0, t.Exception?.GetBaseException());

                            if (ioResult.WasSuccessful)
                            {
                                _ioCompletionSource.TrySetResult(true);
                                _logger.LogDebug(
                                    "[IStreamingSender] read part completed successfully on {self}",
                                    GetSelf());
                            }
                            else
                            {
                                // An IOResult failure with no error still faults the run.
                                Exception ex = ioResult.Error ?? new StreamingTransportException();
                                _ioCompletionSource.TrySetException(ex);
                                _logger.LogError(ex,
                                    "[IStreamingSender] read part completed due to an error on {self}",
                                    GetSelf());
                                // Fails the writer so the producer stops instead of blocking on a
                                // full pipe.
                                CompleteWriter(ex);
                            }
                        }
                    });

                    // The elements then pass a backpressure buffer of BackpressureBuffer, a
                    // backpressure timeout and an idle timeout, each given in seconds.
                    return NotUsed.Instance;
                }).Buffer(_config.BackpressureBuffer.Value, OverflowStrategy.Backpressure)
                .BackpressureTimeout(TimeSpan.FromSeconds(_config.BackpressureTimeout.Value))
                .IdleTimeout(TimeSpan.FromSeconds(_config.IdleTimeout.Value))
                .Select(p =>
                {
                    // Copies each ByteString into a new byte array for the stream reference.
                    return p.ToArray();
                })
                .Recover(exception =>
                {
                    // On any stage failure, including the timeouts above, records the error once
                    // and fails the writer.
                    if (Interlocked.CompareExchange(ref _readComplete, STATE_STOP, STATE_OPEN) ==
                        STATE_OPEN)
                    {
                        _ioCompletionSource.TrySetException(exception);
                        _logger.LogError(exception,
                            "[IStreamingSender] read part completed due to an error on {self}",
                            GetSelf());
                        CompleteWriter(exception);
                    }

                    // Emitting nothing ends the stream normally, so the termination callback then
                    // finds the read flag already stopped.
                    return Option<byte[]>.None;
                });

            // The kill switch stops the graph on cancellation, while the registration fails the
            // writer right away.
            if (token.CanBeCanceled)
            {
                newSource = newSource.Via(KillSwitches.AsFlow<byte[]>(token));
                registration = token.Register(() =>
                {
                    CompleteWriter(new OperationCanceledException(token));
                    _logger.LogWarning(
                        "[IStreamingSender] [CancellationToken] Cancel has been requested on {self}, due to the limitation of Akka.net, the task status may be succeed",
                        GetSelf());
                });
            }

            var sourceRef = await newSource.RunWith(sinkRef, _materializer)
                .ConfigureAwait(false);
            return sourceRef;
        }

        /// <summary>
        /// Must come before GenerateSourceRef, which builds the materializer from this context.
        /// </summary>
        public void InitSender(IActorContext context)
        {
            CheckIfClosed();

            _context = context;
            DebugInfo(nameof(InitSender));

            ResetFlags();
        }

        /// <summary>
        /// Runs the caller's writer callback; a normal return ends the stream for the reader, an
        /// exception is logged, rethrown and passed on to the writer.
        /// </summary>
        public async Task ProductStreamAsync(Func<Stream, Task> writeStreamFunc)
        {
            CheckIfClosed();
            DebugInfo(nameof(ProductStreamAsync));

            // _pipe is set by InitResource, which GenerateSourceRef calls.
            if (_pipe == null)
                throw new InvalidOperationException($"Must call {nameof(InitSender)} method before calling {nameof(ProductStreamAsync)}");
            
            await TaskScheduler.Default.SwitchTo(true);

            // leaveOpen true, so closing this stream does not complete the writer; CompleteWriter
            // does that.
            Stream writer = _pipe.Writer.AsStream(true);
            Exception exception = null;
            try
            {
                await writeStreamFunc.Invoke(writer).ConfigureAwait(false);
                // Pushes any bytes still buffered in the stream into the pipe before the writer is
                // completed.
                await writer.FlushAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "[IStreamingSender] ProductStreamAsync reports an exception on {self}",
                    GetSelf());
                exception = ex;
                throw;
            }
            finally
            {
                writer.Close();
                // A null exception completes the writer normally, which the input stream reads as
                // end of data.
                CompleteWriter(exception);
            }
        }

        /// <summary>
        /// Only the completion source is renewed every run; the pipe and materializer are reused.
        /// </summary>
        private void InitResource()
        {
            if (_pipe == null)
            {
                // The writer waits once PauseWriterThreshold unread bytes build up and resumes
                // below ResumeWriterThreshold.
                _pipe = new Pipe(new PipeOptions(pauseWriterThreshold: _config.PauseWriterThreshold.Value,
                    resumeWriterThreshold: _config.ResumeWriterThreshold.Value));
            }

            // RunContinuationsAsynchronously keeps awaiters from running inline inside the Akka
            // continuation that completes it.
            _ioCompletionSource =
                new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            if (_materializer == null)
            {
                _materializer = _context.Materializer();
            }
        }

        /// <summary>
        /// First call completes the writer with ex, null meaning a normal end; repeats only log a
        /// warning.
        /// </summary>
        private void CompleteWriter(Exception ex)
        {
            if (Interlocked.CompareExchange(ref _writeComplete, STATE_STOP, STATE_OPEN) == STATE_OPEN)
            {
                _logger.LogDebug(ex, "[IStreamingSender] Try to close write part on {self}",
                    GetSelf());

                _pipe.Writer.Complete(ex);
            }
            else
                _logger.LogWarning("[IStreamingSender] write part repeated close on {self}",
                    GetSelf());
        }

        private ActorPath GetSelf()
        {
            // Null before InitSender, so logs then show no path.
            return _context?.Self?.Path;
        }

        private void DebugInfo(string method)
        {
            _logger.LogDebug("[IStreamingSender] call method {method} on {self}", method,
                GetSelf());
        }

        /// <summary>
        /// Guards every public entry point except Close and SendCompleted.
        /// </summary>
        private void CheckIfClosed()
        {
            if (_closed == STATE_CLOSE)
            {
                throw new InvalidOperationException($"Cannot access a closed sender");
            }
        }
    }
}
