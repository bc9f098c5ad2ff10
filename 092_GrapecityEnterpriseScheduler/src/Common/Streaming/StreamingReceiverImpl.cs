/*
 * Receives bytes from a remote Akka SourceRef and exposes them to local code as a readable Stream,
 * joined through a System.IO.Pipelines Pipe. InitReceiver supplies the actor context;
 * ParseSourceRef creates the pipe, a completion source and a materializer, then starts a graph
 * that writes every incoming chunk into the pipe writer; ConsumeStreamAsync gives the pipe reader
 * to a callback. Two flags, each moved from 0 to 1 at most once per run, ensure the write and read
 * halves are completed once, whoever finishes first. Reset recycles the pipe for another run;
 * Close ends the object for good.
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
    internal class StreamingReceiverImpl : IStreamingReceiverScope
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
        /// Created on the first ParseSourceRef and reused across Reset calls unless resetting
        /// fails.
        /// </summary>
        private Pipe _pipe;

        private readonly ILogger _logger;

        private readonly StreamingReceiverConfig _config;

        private IActorContext _context;

        /// <summary>
        /// Becomes STATE_STOP once the graph has finished writing, successfully or not.
        /// </summary>
        private volatile int _writeComplete = STATE_OPEN;

        /// <summary>
        /// Becomes STATE_STOP once the pipe reader has been completed.
        /// </summary>
        private volatile int _readComplete = STATE_OPEN;

        private volatile int _closed = STATE_OPEN;

        /// <summary>
        /// Replaced at each ParseSourceRef; completes true on a clean write and faults on a write
        /// error.
        /// </summary>
        private TaskCompletionSource<bool> _ioCompletionSource;

        private ActorMaterializer _materializer;

        /// <summary>
        /// Callers may only ask for this after ParseSourceRef has started a run.
        /// </summary>
        public Task ReceiveCompleted()
        {
            if (_ioCompletionSource == null)
            {
                throw new ReceiveNotStartException();
            }

            return _ioCompletionSource.Task;
        }

        public StreamingReceiverImpl(ILogger<IStreamingReceiver> logger,
            IOptions<StreamingReceiverConfig> config)
        {
            _logger = logger;
            _config = config.Value;
            _logger.LogDebug("[IStreamingReceiver] Construct StreamingReceiver with configuration: {config}",
                _config);
        }

        /// <summary>
        /// The compare-and-exchange lets only the first call act; later calls do nothing.
        /// </summary>
        public void Close()
        {
            if (Interlocked.CompareExchange(ref _closed, STATE_CLOSE, STATE_OPEN) == STATE_OPEN)
            {
                DebugInfo(nameof(Close));
                ClosePipe();
                // After this, every method that calls CheckIfClosed throws.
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

            // Reopens both halves for the next run.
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
        /// Runs the caller's reader callback over the pipe; any exception is logged, rethrown, and
        /// passed on to complete the reader.
        /// </summary>
        public async Task ConsumeStreamAsync(Func<Stream, Task> readStreamFunc)
        {
            CheckIfClosed();
            DebugInfo(nameof(ConsumeStreamAsync));

            // _pipe is set by InitResource, which ParseSourceRef calls.
            if (_pipe == null)
                throw new InvalidOperationException($"Must call {nameof(InitReceiver)} method before calling ConsumeStream");
            
            await TaskScheduler.Default.SwitchTo(true);

            // leaveOpen true, so closing this stream does not complete the reader; CompleteReader
            // does that with the exception or null.
            Stream reader = _pipe.Reader.AsStream(true);
            Exception exception = null;
            try
            {
                await readStreamFunc.Invoke(reader).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "[IStreamingReceiver] ConsumeStreamAsync reports an exception on {self}",
                    GetSelf());
                exception = ex;
                throw;
            }
            finally
            {
                reader.Close();
                CompleteReader(exception);
            }
        }

        /// <summary>
        /// Must come before ParseSourceRef, which builds the materializer from this context.
        /// </summary>
        public void InitReceiver(IActorContext context)
        {
            CheckIfClosed();

            _context = context;
            DebugInfo(nameof(InitReceiver));
            ResetFlags();
        }

        /// <summary>
        /// Starts the transfer and returns without waiting for it to finish; ReceiveCompleted
        /// reports the outcome.
        /// </summary>
        public async Task ParseSourceRef(ISourceRef<byte[]> sourceRef, CancellationToken token = default)
        {
            using var diagnostic = new ConcurrentDiagnostic(_logger, nameof(ParseSourceRef));

            CheckIfClosed();

            DebugInfo(nameof(ParseSourceRef));

            InitResource();

            await TaskScheduler.Default.SwitchTo(true);

            CancellationTokenRegistration? registration = null;
            // leaveOpen false, so when Akka closes this stream the pipe writer is completed;
            // autoFlush true flushes after each chunk.
            Sink<ByteString, NotUsed> pipeSink = StreamConverters.FromOutputStream(() => _pipe.Writer.AsStream(false), true)
                .MapMaterializedValue(task =>
                {
                    // Runs when the output-stream sink finishes and turns its IOResult into the
                    // completion source result.
                    task.ContinueWith((t) =>
                    {
                        // The lambda reads the captured local, so it sees the registration
                        // assigned below.
                        registration?.Dispose();

                        // Skipped if Recover already reported an upstream error.
                        if (Interlocked.CompareExchange(ref _writeComplete, STATE_STOP, STATE_OPEN) == STATE_OPEN)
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
                                    "[IStreamingReceiver] write part completed successfully on {self}",
                                    GetSelf());
                            }
                            else
                            {
                                // An IOResult failure with no error still faults the run.
                                Exception ex = ioResult.Error ?? new StreamingTransportException();
                                _ioCompletionSource.TrySetException(ex);
                                _logger.LogError(ex,
                                    "[IStreamingReceiver] write part completed due to an error on {self}",
                                    GetSelf());
                                // Fails the reader so the consumer sees the error instead of
                                // waiting for more bytes.
                                CompleteReader(ex);
                            }
                        }
                    });

                    return NotUsed.Instance;
                });

            // Buffers up to BackpressureBuffer elements and fails if downstream stays
            // backpressured longer than BackpressureTimeout seconds.
            Source<ByteString, NotUsed> newSource = sourceRef.Source
                .Buffer(_config.BackpressureBuffer.Value, OverflowStrategy.Backpressure)
                .BackpressureTimeout(TimeSpan.FromSeconds(_config.BackpressureTimeout.Value))
                .Select(p => ByteString.FromBytes(p))
                .Recover(exception =>
                {
                    // On upstream failure, records the error once and fails the reader.
                    if (Interlocked.CompareExchange(ref _writeComplete, STATE_STOP, STATE_OPEN) ==
                        STATE_OPEN)
                    {
                        _ioCompletionSource.TrySetException(exception);
                        _logger.LogError(exception,
                            "[IStreamingReceiver] write part completed due to an error on {self}",
                            GetSelf());
                        CompleteReader(exception);
                    }

                    // Emitting nothing ends the stream normally, so the sink callback then finds
                    // the write flag already stopped.
                    return Option<ByteString>.None;
                });

            // The kill switch stops the graph on cancellation, while the registration fails the
            // reader right away.
            if (token.CanBeCanceled)
            {
                newSource = newSource.Via(KillSwitches.AsFlow<ByteString>(token));
                registration = token.Register(() =>
                {
                    CompleteReader(new OperationCanceledException(token));
                    _logger.LogWarning(
                        "[IStreamingReceiver] [CancellationToken] Cancel has been requested on {self}, due to the limitation of Akka.net, the task status may be succeed",
                        GetSelf());
                });
            }

            newSource.RunWith(pipeSink, _materializer);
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
        /// First call completes the reader with ex, null meaning a normal end; repeats only log a
        /// warning.
        /// </summary>
        private void CompleteReader(Exception ex)
        {
            if (Interlocked.CompareExchange(ref _readComplete, STATE_STOP, STATE_OPEN) == STATE_OPEN)
            {
                _logger.LogDebug(ex, "[IStreamingReceiver] Try to close read part on {self}",
                    GetSelf());
                _pipe.Reader.Complete(ex);
            }
            else
                _logger.LogWarning(ex, "[IStreamingReceiver] read part repeated close on {self}",
                    GetSelf());
        }

        private ActorPath GetSelf()
        {
            // Null before InitReceiver, so logs then show no path.
            return _context?.Self?.Path;
        }

        private void DebugInfo(string method)
        {
            _logger.LogDebug("[IStreamingReceiver] call method {method} on {self}", method,
                GetSelf());
        }

        /// <summary>
        /// Guards every public entry point except Close and ReceiveCompleted.
        /// </summary>
        private void CheckIfClosed()
        {
            if (_closed == STATE_CLOSE)
            {
                throw new InvalidOperationException($"Cannot access a closed receiver");
            }
        }
    }
}
