/*
 * Sends local files, or a delete request, to a receiver actor that this actor deploys on the
 * target's node, and reports the outcome through a TaskCompletionSource. Initialize deploys and
 * watches the receiver. For a delete it only tells the receiver FileDeleteMessage. Otherwise it
 * pipes a stream source reference from an IStreamingSender to the receiver and queues
 * StartFileTransportMessage to itself, which writes the files into that stream. The status field
 * lets only the first of completion, failure, receiver termination or child failure set the
 * result.
 */
#nullable enable
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipelines;
using System.Text;
using Akka.Actor;
using System.Threading.Tasks;
using System.Threading;
using Akka.Event;
using Akka.Streams;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming;

/// <summary>
/// Target is used only for its node address, TransportId is passed on to the receiver, and Delete
/// selects deletion instead of sending FilePaths.
/// </summary>
internal class FileStreamingInfo
{
    public IActorRef? Target { get; set; }

    public string[]? FilePaths { get; set; }

    public string? TransportId { get; set; }

    public bool Delete { get; set; } = false;
}

internal class StartFileTransportMessage
{
}

internal class ReceiveFileTransportMessage
{
    public string? TransportId { get; set; }
}

internal class FileStreamingMessage
{
    public ISourceRef<byte[]>? FileSourceRef { get; set; }
        
    public string? TransportId { get; set; }
}

internal class FileDeleteMessage
{
    public string? TransportId { get; set; }
}

internal class FileTransportCompleteMessage
{
   public string[]? RemoteFilePaths { get; set; }
}

internal class AsyncFailedMessage
{
    public Exception? Failure { get; set; }
    
    public string? Step { get; set; }
}

internal class StreamingActorRefExcetion : Exception
{
    public StreamingActorRefExcetion(string message) : base(message)
    {
            
    }
}

internal class FileStreamingActor : ReceiveActor
{
    private readonly ILoggingAdapter _logger;

    private readonly TaskCompletionSource<string[]> _result;
    private readonly Action _unregister;
    private readonly Action _onStop;
    private readonly FileStreamingInfo _info;

    private readonly CancellationTokenSource _tokenSource;
        
    private IActorRef? _remoteActor;

    private IStreamingSender? _sender;


    /// <summary>
    /// status moves from INITIATED to COMPLETED once; each path that sets the result swaps it with
    /// Interlocked first, so a late failure after success is ignored.
    /// </summary>
    private const int INITIATED = 0;
    private const int COMPLETED = 1;
    private int status = INITIATED;
    /// <summary>
    /// Static and shared by all instances, so the logged count covers every live streaming actor in
    /// the process.
    /// </summary>
    private static int activeCount = 0;

    
    public FileStreamingActor(TaskCompletionSource<string[]> result,FileStreamingInfo info,Action unregister,Action onStop)
    {
        _logger = Context.GetLogger();
        _result = result;
        _unregister = unregister;
        _onStop = onStop;
        _info = info;
            
        // IsCompletedSuccessfully is false for both faulted and cancelled tasks, so any
        // non-success cancels the token to stop an in-flight file copy; unregister runs in every
        // case.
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
        Initialize();
    }
        
    protected override void PreStart()
    {
        _logger.Debug("[FileStreamingActor] File Streaming sender actor {self} has started, the number of currently active actors is {count}",Self.Path,Interlocked.Increment(ref activeCount));
        base.PreStart();
    }
        
    protected override void PostStop()
    {
         _logger.Debug("[FileStreamingActor] File Streaming sender actor {self} has stopped, the number of currently active actors is {count}",Self.Path,Interlocked.Decrement(ref activeCount));
            // Teardown runs in this order: cancel and dispose the token, close the sender with
            // failures only logged, then call onStop with exceptions swallowed so it cannot
            // disrupt stopping.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            
            if (_sender != null)
            {
                try
                {
                    _sender.Close();
                }
                catch (Exception ex)
                {
                    _logger.Warning(ex,"close sender failed");
                }
            }
            
            base.PostStop();

            try
            {
                _onStop?.Invoke();
            }
            catch
            {
                // ignored
            }
    }

    /// <summary>
    /// Applies to children, that is the remote receiver: any exception it throws fails the result
    /// if it is still open, and the child is stopped.
    /// </summary>
    protected override SupervisorStrategy SupervisorStrategy() => new OneForOneStrategy(e =>
    {
        if(Interlocked.Exchange(ref status,COMPLETED) == INITIATED)
            _result.TrySetException(e);

        return Directive.Stop;
    });

    private void Initialize()
    {
        // use RemoteScope to create a actor remotely
        var remoteAddress = _info.Target!.Path.Root.Address;
        // RemoteScope at the target's root address places the receiver on that node while this
        // actor stays its parent and supervisor; the fixed name allows one receiver per sender
        // actor.
        _remoteActor = Context.ActorOf(Props.Create<FileStreamingTargetActor>()
            .WithDeploy(Deploy.None.WithScope(new RemoteScope(remoteAddress))), "remote-file-streaming-receiver");
        
        // Watching turns the receiver's stop into a Terminated message, handled in Receives.
        Context.Watch(_remoteActor);

        var serviceProvider = Akka.DependencyInjection.ServiceProvider.For(Context.System).Provider;
        if (_info.Delete)
        {
            _remoteActor.Tell(new FileDeleteMessage
            {
                TransportId = _info.TransportId
            });
        }
        else
        {
            _sender = serviceProvider.GetRequiredService<IStreamingSender>();
            var localActor = Self;
            _sender.InitSender(Context);

            // Once the task finishes, the source reference is delivered to the receiver, with this
            // actor as the sender reference.
            _sender.GenerateSourceRef(_tokenSource.Token)
                .PipeTo(_remoteActor,
                    localActor,
                    sourceRef => new FileStreamingMessage
                    {
                        FileSourceRef = sourceRef,
                        TransportId = _info.TransportId
                    });
            
            // Production is queued through the mailbox instead of being started here, so it runs
            // only after construction has finished.
            localActor.Tell(new StartFileTransportMessage());
        }
    }

    private void Receives()
    {
        Receive<StartFileTransportMessage>(_ =>
        {
            // The returned task is not awaited, so the copy continues after this handler returns;
            // this is why result updates go through Interlocked.
            ProductStream();
        });

        Receive<FileTransportCompleteMessage>(complete =>
        {
            // Stop watching first so that the receiver stopping after it has finished is not
            // reported as a failure.
            Context.Unwatch(_remoteActor);
            if (Interlocked.CompareExchange(ref status, COMPLETED, INITIATED) == INITIATED)
                _result.TrySetResult(complete.RemoteFilePaths!);
        });

        // Only termination of the receiver is handled; the error text gives the cause through
        // TerminatedInterpreter.
        Receive<Terminated>(t => t.ActorRef.Equals(_remoteActor), t =>
        {
            if (Interlocked.CompareExchange(ref status, COMPLETED, INITIATED) == INITIATED)
                _result.TrySetException(new StreamingActorRefExcetion(
                    $"remote actor {t.ActorRef} stopped unexpectedly due to {Tools.TerminatedInterpreter.Explanation(t)}"));
            Context.Unwatch(_remoteActor);
        });

        Receive<AsyncFailedMessage>(message =>
        {
            if(Interlocked.CompareExchange(ref status,COMPLETED,INITIATED) == INITIATED)
                _result.TrySetException(message.Failure!);
        });

        Receive<Status.Failure>(failure =>
        {
            if (Interlocked.CompareExchange(ref status,COMPLETED,INITIATED) == INITIATED)
                _result.TrySetException(failure.Cause);
        });
    }

    /// <summary>
    /// The format uses BitConverter in machine byte order: a 4-byte file count, then for each file
    /// a 4-byte name length, the UTF-8 file name without its directory, an 8-byte content length,
    /// and the contents. Example: one 10-byte file "a.txt" gives 4+4+5+8+10 = 31 bytes.
    /// </summary>
    private async Task ProductStream()
    {
        try
        {
            await _sender!.ProductStreamAsync(async stream =>
            {
                await stream.WriteAsync(BitConverter.GetBytes(_info.FilePaths!.Length)).ConfigureAwait(false);
                foreach (var filePath in _info.FilePaths)
                {
                    var filename = Path.GetFileName(filePath);
                    var filenameBytes = Encoding.UTF8.GetBytes(filename);
                    var filenameBytesLength = BitConverter.GetBytes(filenameBytes.Length);

                    // Each file is opened and disposed within its own iteration; a missing or
                    // unreadable file throws, and the catch below turns that into a failed result.
                    using var fs = new FileStream(filePath,
                        FileMode.Open, FileAccess.Read, FileShare.Read, 4096,
                        FileOptions.SequentialScan | FileOptions.Asynchronous);
                    var fileBytesLengthValue = fs.Length;
                    var fileBytesLength = BitConverter.GetBytes(fileBytesLengthValue);
                    await stream.WriteAsync(filenameBytesLength).ConfigureAwait(false);
                    await stream.WriteAsync(filenameBytes).ConfigureAwait(false);
                    await stream.WriteAsync(fileBytesLength).ConfigureAwait(false);
                    // Cancelling the token, from a failed result or from PostStop, aborts the
                    // copy.
                    await fs.CopyToAsync(stream, _tokenSource.Token).ConfigureAwait(false);
                }
            }).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
                _result.TrySetException(exception);
        }
        finally
        {
            try
            {
                // The stream is marked complete even after a failure; a failure to complete is
                // reported only if the result is still open.
                await _sender!.SendCompleted().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
                    _result.TrySetException(ex);
            }
        }
    }
}
