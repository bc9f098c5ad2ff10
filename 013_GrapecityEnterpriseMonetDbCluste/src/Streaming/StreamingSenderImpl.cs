/*
 * Streams bytes produced by a caller out of the node as an Akka.NET stream reference. A producer
 * writes into a System.IO.Pipelines pipe through ProductStreamAsync. GenerateSourceRef
 * materializes a source that reads the other end of the pipe, applies buffering, backpressure and
 * idle timeouts, and returns an ISourceRef for a remote consumer. The expected order is
 * InitSender, then GenerateSourceRef (which builds the pipe, completion source and materializer),
 * then ProductStreamAsync. SendCompleted reports how the read side ended, and Reset prepares the
 * instance for another transfer; interlocked flags make completing each pipe half, and closing,
 * happen once.
 */
using Akka;
using Akka.Actor;
using Akka.IO;
using Akka.Streams;
using Akka.Streams.Dsl;
using Akka.Streams.IO;
using Akka.Util;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Exceptions;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Buffers;
using System.IO;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming
{
    internal class StreamingSenderImpl : IStreamingSenderScope
    {
        /// <summary>
        /// _closed uses OPEN/CLOSE and the two half flags use START/STOP; all are 0 by default, so
        /// a new instance counts as open with both halves running.
        /// </summary>
        private const int STATE_OPEN = 0;
        private const int STATE_CLOSE = 1;

        private const int STATE_START = 0;
        private const int STATE_STOP = 1;

        private Pipe _pipe;
        private readonly ILogger _logger;
        private readonly StreamingSenderConfig _config;
        private IActorContext _context;

        private volatile int _writeComplete;        // singled complete status of the write-half, see STATE_X
        private volatile int _readComplete;         // singled complete status of the read-half, see STATE_X
        private volatile int _closed;             // closed status: open or closed, complete value of sender, See STATE_X

        /// <summary>
        /// Created anew by each GenerateSourceRef; completes with true when the read side ends
        /// cleanly, and faults with the error otherwise.
        /// </summary>
        private TaskCompletionSource<bool> _ioCompletionSource;
        private ActorMaterializer _materializer;

        public Task SendCompleted()
        {
            if (_ioCompletionSource == null)
                throw new SendNotStartException();

            return _ioCompletionSource.Task;
        }

        public StreamingSenderImpl(ILogger<IStreamingSender> logger, IOptions<StreamingSenderConfig> config)
        {
            _logger = logger;
            _config = config.Value;
            _logger.LogDebug("[IStreamingSender] Construct StreamingSender with configuration: {config}", _config);
        }

        public void Close()
        {
            // Only the first call wins the compare-exchange, so the cleanup runs once however
            // often Close is called.
            if (Interlocked.CompareExchange(ref _closed, STATE_CLOSE, STATE_OPEN) == STATE_OPEN)
            {
                DebugInfo(nameof(Close));

                ClosePipe();
                _materializer?.Shutdown();
            }
        }

        public async Task Reset()
        {
            CheckIfClosed();

            // WhenAny waits for the previous transfer to end without rethrowing its fault.
            if (_ioCompletionSource != null)
                await Task.WhenAny(_ioCompletionSource.Task);

            try
            {
                // Pipe.Reset throws InvalidOperationException while either half is uncompleted; in
                // that case the open halves are completed and the pipe is dropped so InitResource
                // builds a new one.
                ResetPipe();
            }
            catch (InvalidOperationException)
            {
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

        private void ClosePipe()
        {
            if (_pipe != null)
            {
                // Only halves whose flag is still START are completed here; the flags themselves
                // are left unchanged.
                if (_writeComplete == STATE_START)
                    _pipe.Writer.Complete();

                if (_readComplete == STATE_START)
                    _pipe.Reader.Complete();
            }
        }

        private void ResetFlags()
        {
            // reset after check and clean, or it may have cache problem
            Interlocked.Exchange(ref _writeComplete, STATE_START);
            Interlocked.Exchange(ref _readComplete, STATE_START);
        }

        public async Task<ISourceRef<byte[]>> GenerateSourceRef(CancellationToken token = default)
        {
            using var diagnostic = new ConcurrentDiagnostic(_logger, nameof(GenerateSourceRef));
            CheckIfClosed();

            DebugInfo(nameof(GenerateSourceRef));
            InitResource();

            // handoff stream to the ThreadPool
            await TaskScheduler.Default.SwitchTo(alwaysYield: true);
            // Assigned after the source is built, but read by the termination callback, which
            // disposes the token registration once the stream ends.
            IDisposable tokenRegistration = null;

            // The SourceRef sink fails if no remote side subscribes within SubscriptionTimeout
            // seconds.
            var sink = StreamRefs.SourceRef<byte[]>()
                .AddAttributes(StreamRefAttributes.CreateSubscriptionTimeout(TimeSpan.FromSeconds(_config.SubscriptionTimeout.Value)));

            // Reads the pipe reader as a stream in 8192-byte chunks until the writer is completed.
            // It then buffers up to BackpressureBuffer elements, fails if downstream gives no
            // demand for BackpressureTimeout seconds or no element passes for IdleTimeout seconds,
            // and copies each chunk into a byte array.
            var source = StreamConverters
                .FromInputStream(() => _pipe.Reader.AsStream(), chunkSize: 8192)
                .WatchTermination((result, task) =>
                {
                    result.ContinueWith(t =>
                    {
                        tokenRegistration?.Dispose();
                        // single read out
                        if (Interlocked.CompareExchange(ref _readComplete, STATE_STOP, STATE_START) == STATE_START)
                        {
                            // Claiming the read flag first means only one of this callback and
                            // Recover reports the outcome; a faulted task becomes a failed
                            // IOResult with zero bytes.
                            IOResult ioResult = t.IsCompletedSuccessfully ? t.Result : IOResult.Failed(0, t.Exception?.GetBaseException());
                            if (ioResult.WasSuccessful)
                            {
                                _ioCompletionSource.TrySetResult(true);
                                _logger.LogDebug("[IStreamingSender] read part completed successfully on {self}", GetSelf());
                            }
                            else
                            {
                                var ex = ioResult.Error ?? new StreamingTransportException();
                                _ioCompletionSource.TrySetException(ex);
                                _logger.LogError(ex, "[IStreamingSender] read part completed due to an error on {self}", GetSelf());

                                // Ends the write half with the same error; the flag inside
                                // CompleteWriter keeps ProductStreamAsync from completing it a
                                // second time.
                                CompleteWriter(ex);
                            }
                        }
                    });

                    return NotUsed.Instance;
                })
                .Buffer(_config.BackpressureBuffer.Value, OverflowStrategy.Backpressure)
                .BackpressureTimeout(TimeSpan.FromSeconds(_config.BackpressureTimeout.Value))
                .IdleTimeout(TimeSpan.FromSeconds(_config.IdleTimeout.Value))
                .Select(p => p.ToArray())
                .Recover(exception =>
                {
                    // Failures from the stages above, such as the timeouts, arrive here, guarded
                    // by the same read flag as WatchTermination.
                    if (Interlocked.CompareExchange(ref _readComplete, STATE_STOP, STATE_START) == STATE_START)
                    {
                        _ioCompletionSource.TrySetException(exception);
                        _logger.LogError(exception, "[IStreamingSender] read part completed due to an error on {self}", GetSelf());

                        CompleteWriter(exception);
                    }

                    return Option<byte[]>.None;
                });

            // A cancellable token adds a kill switch that stops the stream, and its callback also
            // completes the writer with OperationCanceledException so the producer side ends too.
            var runner = token.CanBeCanceled ? source.Via(KillSwitches.AsFlow<byte[]>(token)) : source;
            if (token.CanBeCanceled)
            {
                tokenRegistration = token.Register(() =>
                {
                    CompleteWriter(new OperationCanceledException(token));
                    _logger.LogWarning(
                        "[IStreamingSender] [CancellationToken] Cancel has been requested on {self}, due to the limitation of Akka.net, the task status may be succeed",
                        GetSelf());
                });
            }

            return await runner.RunWith(sink, _materializer).ConfigureAwait(false);
        }

        public void InitSender(IActorContext context)
        {
            CheckIfClosed();

            // The context supplies the materializer and the actor path used in logs, so InitSender
            // must run before GenerateSourceRef.
            _context = context;
            DebugInfo(nameof(InitSender));

            ResetFlags();
        }

        public async Task ProductStreamAsync(Func<Stream, Task> writeStreamFunc)
        {
            CheckIfClosed();
            DebugInfo(nameof(ProductStreamAsync));

            // _pipe is created by InitResource, which GenerateSourceRef calls.
            if (_pipe == null)
                throw new InvalidOperationException($"Must call {nameof(InitSender)} method before calling {nameof(ProductStreamAsync)}");

            // handoff stream to the ThreadPool
            await TaskScheduler.Default.SwitchTo(alwaysYield: true);

            // With leaveOpen true, closing this stream does not complete the pipe writer;
            // CompleteWriter does that, with the caught exception or null.
            var writer = _pipe.Writer.AsStream(true);
            Exception exception = null;
            try
            {
                // FlushAsync waits while the pipe holds more than PauseWriterThreshold unread
                // bytes, which is how backpressure reaches the producer.
                await writeStreamFunc(writer).ConfigureAwait(false);
                await writer.FlushAsync().ConfigureAwait(false);
            }
            catch (Exception s)
            {
                _logger.LogError(s, "[IStreamingSender] ProductStreamAsync reports an exception on {self}", GetSelf());

                exception = s;
                throw;
            }
            finally
            {
                writer.Close();

                // Runs on success and on failure, so the reader sees either the end of data or the
                // error.
                CompleteWriter(exception);
            }
        }

        private void InitResource()
        {
            if (_pipe == null)
            {
                // The writer pauses once PauseWriterThreshold bytes are unread and resumes when
                // unread bytes fall below ResumeWriterThreshold (8192 and 1024 by default).
                _pipe = new Pipe(new PipeOptions(pauseWriterThreshold: _config.PauseWriterThreshold.Value, resumeWriterThreshold: _config.ResumeWriterThreshold.Value));
            }

            _ioCompletionSource = new(TaskCreationOptions.RunContinuationsAsynchronously);

            // _context must already be set by InitSender.
            if (_materializer == null)
                _materializer = _context.Materializer();
        }

        private void CompleteWriter(Exception ex)
        {
            // single close write out
            if (Interlocked.CompareExchange(ref _writeComplete, STATE_STOP, STATE_START) == STATE_START)
            {
                _logger.LogDebug(ex, "[IStreamingSender] Try to close write part on {self}", GetSelf());
                _pipe.Writer.Complete(ex);
            }
            else
            {
                // Expected when a read failure or cancellation has already completed the writer
                // before ProductStreamAsync reaches its finally block.
                _logger.LogWarning("[IStreamingSender] write part repeated close on {self}", GetSelf());
            }
        }

        private ActorPath GetSelf() => _context?.Self?.Path;

        private void DebugInfo(string method)
        {
            _logger.LogDebug("[IStreamingSender] call method {method} on {self}", method, GetSelf());
        }

        private void CheckIfClosed()
        {
            // Every public entry point except Close and SendCompleted checks this.
            if (_closed == STATE_CLOSE)
                throw new InvalidOperationException("Cannot access a closed sender");
        }
    }
}
