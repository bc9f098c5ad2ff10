/*
 * Declares a receiver for byte-array streams that arrive as an Akka Streams ISourceRef. It is set
 * up from an actor context, read through a Stream callback, and offers completion, close and reset
 * operations.
 */
using Akka.Actor;
using Akka.Streams;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming
{
    public interface IStreamingReceiver
    {
        void InitReceiver(IActorContext context);

        Task ConsumeStreamAsync(Func<Stream, Task> readStreamFunc);

        Task ParseSourceRef(ISourceRef<byte[]> sourceRef, CancellationToken token = default);

        Task ReceiveCompleted();

        void Close();

        Task Reset();
    }
}
