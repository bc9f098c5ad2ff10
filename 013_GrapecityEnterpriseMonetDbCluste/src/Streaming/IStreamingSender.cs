using Akka.Actor;
using Akka.Streams;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming
{
    /// <summary>
    /// Sends a byte stream via an Akka Streams source ref. InitSender must be called with the
    /// actor context before other members are used.
    /// </summary>
    public interface IStreamingSender
    {
        void InitSender(IActorContext context);

        Task ProductStreamAsync(Func<Stream, Task> writeStreamFunc);

        /// <summary>
        /// The returned reference is what the receiving side passes to ParseSourceRef.
        /// </summary>
        Task<ISourceRef<byte[]>> GenerateSourceRef(CancellationToken token = default);

        Task SendCompleted();

        void Close();
    }

    /// <summary>
    /// Reset allows the same sender to be reused.
    /// </summary>
    public interface IStreamingSenderScope : IStreamingSender
    {
        Task Reset();
    }

    /// <summary>
    /// The receiver resolved once per scope.
    /// </summary>
    public interface IStreamingReceiverScope : IStreamingReceiver
    {
    }
}
