/*
 * Receives a remote stream of byte arrays through an Akka.NET source ref, writes it into a
 * System.IO.Pipelines pipe, and hands the pipe's read end to a caller as a Stream. Calls follow an
 * order: InitReceiver stores the actor context; ParseSourceRef creates the pipe, completion source
 * and materializer and starts the stream; ConsumeStreamAsync reads the data; ReceiveCompleted
 * reports how the write side ended. Three flags, switched with compare-exchange, make each pipe
 * end complete once and the result get reported once, whichever of the sink, Recover, cancellation
 * or the consumer gets there first. Reset readies the receiver for another stream, and Close ends
 * it for good.
 */
using System;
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
using Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Exceptions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming;

internal class StreamingReceiverImpl : IStreamingReceiverScope, IStreamingReceiver
{
    private const int STATE_OPEN = 0;
    private const int STATE_CLOSE = 1;
    private const int STATE_START = 0;
    private const int STATE_STOP = 1;

    private Pipe _pipe;

    private readonly ILogger _logger;

    private readonly StreamingReceiverConfig _config;

    private IActorContext _context;

    /// <summary>
    /// Each flag moves from open to close once per stream; Close sets _closed permanently, and
    /// ResetFlags reopens the other two.
    /// </summary>
    private volatile int _writeComplete = STATE_OPEN, _readComplete = STATE_OPEN, _closed = STATE_OPEN;

    /// <summary>
    /// Replaced on each ParseSourceRef; completes with true or with the write-side error.
    /// </summary>
    private TaskCompletionSource<bool> _ioCompletionSource;

    private ActorMaterializer _materializer;

    public Task ReceiveCompleted()
    {
        // Before ParseSourceRef has run there is no source, so this throws
        // ReceiveNotStartException.
        if (_ioCompletionSource == null) throw new ReceiveNotStartException();
        return _ioCompletionSource.Task;
    }

    public StreamingReceiverImpl(ILogger<IStreamingReceiver> logger, IOptions<StreamingReceiverConfig> config)
    {
        _logger = logger;
        _config = config.Value;
        _logger.LogDebug("[IStreamingReceiver] Construct StreamingReceiver with configuration: {config}", _config);
    }

    public void Close()
    {
        // Only the first call does the work; later calls return quietly, and other methods then
        // throw through CheckIfClosed.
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
        // Waits for the previous stream to end whatever its outcome, since this continuation
        // swallows faults and cancellation.
        if (_ioCompletionSource != null) await _ioCompletionSource.Task.ContinueWith(_ => { }, TaskScheduler.Default); //wait streaming task complete
        try
        {
            ResetPipe(); // if the pipe is reset completed, can't use it
        }
        catch (InvalidOperationException)
        {
            try
            {
                // Pipe.Reset throws while either end is still open; in that case the open ends are
                // completed and the pipe is dropped, so the next ParseSourceRef builds a new one.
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
        // Only ends whose flags are still open are completed; the flags themselves are left
        // unchanged.
        if (_pipe != null)
        {
            if (_writeComplete == STATE_OPEN) _pipe.Writer.Complete();
            if (_readComplete == STATE_OPEN) _pipe.Reader.Complete();
        }
    }

    private void ResetFlags()
    {
        Interlocked.Exchange(ref _writeComplete, STATE_OPEN);
        Interlocked.Exchange(ref _readComplete, STATE_OPEN);
    }

    /// <summary>
    /// Needs the pipe from an earlier ParseSourceRef, or one kept through a Reset. An exception
    /// from the consumer is logged and rethrown, and in every case the read end is then completed
    /// with it, or with null on success.
    /// </summary>
    public async Task ConsumeStreamAsync(Func<Stream, Task> readStreamFunc)
    {
        CheckIfClosed();
        DebugInfo(nameof(ConsumeStreamAsync));
        if (_pipe == null) throw new InvalidOperationException("Must call InitReceiver method before calling ConsumeStream");
        await TaskScheduler.Default.SwitchTo(true);

        // With leaveOpen true, closing this stream does not complete the reader; CompleteReader
        // does that afterwards with the outcome.
        var reader = _pipe.Reader.AsStream(true);

        Exception exception = null;
        try
        {
            await readStreamFunc(reader).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[IStreamingReceiver] ConsumeStreamAsync reports an exception on {self}", GetSelf());
            exception = ex;
            throw;
        }
        finally
        {
            // This is required,because user may use TextReader to wrap stream, and dispose the text reader will not close the stream
            reader.Close();
            CompleteReader(exception);
        }
    }

    public void InitReceiver(IActorContext context)
    {
        // Must run before ParseSourceRef and any logging, because the materializer and the logged
        // actor path both come from this context.
        CheckIfClosed();
        _context = context;
        DebugInfo(nameof(InitReceiver));
        ResetFlags();
    }


    public async Task ParseSourceRef(ISourceRef<byte[]> sourceRef, CancellationToken token = default)
    {
        using var diagnostic = new ConcurrentDiagnostic(_logger, nameof(ParseSourceRef));
        CheckIfClosed();
        DebugInfo(nameof(ParseSourceRef));
        InitResource();

        await TaskScheduler.Default.SwitchTo(true);

        CancellationTokenRegistration? registration = null;

        // The sink writes into a stream over the pipe's writer; its materialized IOResult task is
        // watched to report how writing ended.
        var sink = StreamConverters.FromOutputStream(() => _pipe.Writer.AsStream(), true)
            .MapMaterializedValue(task =>
            {
                task.ContinueWith(t =>
                {
                    // registration is read when the continuation runs, after it has been set
                    // below, so the cancellation hook is dropped once writing ends.
                    registration?.Dispose();

                    // If Recover already claimed the write flag, the outcome was reported there
                    // and nothing more is done.
                    if (Interlocked.CompareExchange(ref _writeComplete, STATE_CLOSE, STATE_OPEN) != STATE_OPEN) return;
                    // A faulted or cancelled task becomes a failed IOResult carrying its base
                    // exception, so both cases share the branch below.
                    var ret = t.IsCompletedSuccessfully ? t.Result : IOResult.Failed(0, t.Exception?.GetBaseException());
                    if (ret.WasSuccessful)
                    {
                        _ioCompletionSource.TrySetResult(true);
                        _logger.LogDebug("[IStreamingReceiver] write part completed successfully on {self}", GetSelf());
                    }
                    else
                    {
                        var ex = ret.Error ?? new StreamingTransportException();
                        _ioCompletionSource.TrySetException(ex);
                        _logger.LogError(ex, "[IStreamingReceiver] write part completed due to an error on {self}", GetSelf());
                        // Completing the read end here passes the error on; a later call from the
                        // consumer only logs a warning.
                        CompleteReader(ex);
                    }
                });
                return NotUsed.Instance;
            });

        // Elements are buffered up to BackpressureBuffer with backpressure. If downstream, such as
        // a pipe writer paused by a slow consumer, gives no demand within BackpressureTimeout
        // seconds, the stream fails and reaches Recover.
        var source = sourceRef.Source
            .Buffer(_config.BackpressureBuffer.Value, OverflowStrategy.Backpressure)
            .BackpressureTimeout(TimeSpan.FromSeconds(_config.BackpressureTimeout.Value))
            .Select(p => ByteString.FromBytes(p))
            .Recover(exception =>
            {
                // Claims the write flag first, so the sink continuation for the same failure
                // returns early.
                if (Interlocked.CompareExchange(ref _writeComplete, STATE_CLOSE, STATE_OPEN) == STATE_OPEN)
                {
                    _ioCompletionSource.TrySetException(exception);
                    _logger.LogError(exception, "[IStreamingReceiver] write part completed due to an error on {self}", GetSelf());
                    CompleteReader(exception);
                }
                return Option<ByteString>.None;
            }
            );

        if (token.CanBeCanceled)
        {
            // The kill switch stops the flow on cancellation, and the registration also completes
            // the read end with OperationCanceledException.
            source = source.Via(KillSwitches.AsFlow<ByteString>(token));
            registration = token.Register(() =>
            {
                CompleteReader(new OperationCanceledException(token));
                _logger.LogWarning("[IStreamingReceiver] [CancellationToken] Cancel has been requested on {self}, due to the limitation of Akka.net, the task status may be succeed", GetSelf());
            });
        }

        // Returns once the graph is started; the outcome arrives later through
        // _ioCompletionSource.
        source.RunWith(sink, _materializer);
    }

    private void InitResource()
    {
        // The pipe is kept across Reset and built only when missing. The writer pauses once
        // PauseWriterThreshold unread bytes pile up and resumes when they fall below
        // ResumeWriterThreshold.
        _pipe ??= new Pipe(new PipeOptions(null, null, null, _config.PauseWriterThreshold.Value, _config.ResumeWriterThreshold.Value));
        _ioCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Needs the context from InitReceiver.
        _materializer ??= _context.Materializer();
    }

    private void CompleteReader(Exception ex)
    {
        // Completes the read end once per stream; a second caller, such as cancellation after the
        // consumer has finished, only logs a warning.
        if (Interlocked.CompareExchange(ref _readComplete, STATE_CLOSE, STATE_OPEN) == STATE_OPEN)
        {
            _logger.LogDebug(ex, "[IStreamingReceiver] Try to close read part on {self}", GetSelf());
            _pipe.Reader.Complete(ex);
        }
        else
            _logger.LogWarning(ex, "[IStreamingReceiver] read part repeated close on {self}", GetSelf());
    }

    #region log info

    private ActorPath GetSelf()
    {
        // Needs InitReceiver to have set the context.
        return _context.Self.Path;
    }

    private void DebugInfo(string method)
    {
        _logger.LogDebug("[IStreamingReceiver] call method {method} on {self}", method, GetSelf());
    }

    #endregion

    private void CheckIfClosed()
    {
        if (_closed == STATE_CLOSE) throw new InvalidOperationException("Cannot access a closed receiver");
    }
}
