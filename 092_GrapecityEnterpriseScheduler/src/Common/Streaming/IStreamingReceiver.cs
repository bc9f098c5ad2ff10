using Akka.Actor;
using Akka.Streams;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    /// <summary>
    /// Receiving side of a stream transfer; Close releases its resources.
    /// </summary>
    public interface IStreamingReceiver
    {
        /// <summary>
        ///     接受客户端上传的最初的IActorRef
        ///     (Sender站点已经将接力IActorRef加入KnowAddresses)
        /// </summary>
        /// <param name="context"></param>
        void InitReceiver(IActorContext context);

        /// <summary>
        ///     kestrel 接收的访问流
        ///     User服务器上SourceActor -> Scheduler.Server ReceiverActor。
        /// </summary>
        /// <param name="readStreamFunc"></param>
        Task ConsumeStreamAsync(Func<Stream, Task> readStreamFunc);

        /// <summary>
        /// Reads bytes from a stream reference produced by the sending side's GenerateSourceRef.
        /// </summary>
        Task ParseSourceRef(ISourceRef<Byte[]> sourceRef, CancellationToken token = default);

        Task ReceiveCompleted();

        /// <summary>
        ///     关闭 Receiver ，清理资源
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Reset allows the same receiver to be reused.
    /// </summary>
    public interface IStreamingReceiverScope : IStreamingReceiver
    {
        Task Reset();
    }
}
