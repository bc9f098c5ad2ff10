using Akka.Actor;
using Akka.Streams;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    /// <summary>
    /// Sending side of a stream transfer; Close releases its resources.
    /// </summary>
    public interface IStreamingSender
    {
        /// <summary>
        ///     初始化发送者，一般只会在Worker端调用
        /// </summary>
        /// <param name="context"></param>
        void InitSender(IActorContext context);

        /// <summary>
        ///     开始生产流
        ///     Scheduler.Server SenderActor -> User服务器ReceiverActor。
        /// </summary>
        /// <param name="writeStreamFunc"></param>
        Task ProductStreamAsync(Func<Stream, Task> writeStreamFunc);

        /// <summary>
        /// The returned reference is what the receiving side passes to ParseSourceRef.
        /// </summary>
        Task<ISourceRef<Byte[]>> GenerateSourceRef(CancellationToken token = default);

        Task SendCompleted();

        /// <summary>
        ///     关闭 Sender ，清理资源
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Reset allows the same sender to be reused.
    /// </summary>
    internal interface IStreamingSenderScope : IStreamingSender
    {
        Task Reset();
    }
}
