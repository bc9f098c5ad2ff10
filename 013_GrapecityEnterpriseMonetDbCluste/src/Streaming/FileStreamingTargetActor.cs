/*
 * Receives a batch of files through a stream reference, writes them into a folder for each
 * transport under the assembly's directory, and deletes that folder when asked. A
 * FileStreamingMessage records the requester, resolves an IStreamingReceiver and parses the source
 * reference. If parsing succeeds, a ReceiveFileTransportMessage is piped back to this actor, which
 * starts ConsumeStream. ConsumeStream's result comes back as a FileTransportCompleteMessage and is
 * handled by WaitForComplete before the requester is told. A failure in any step becomes an
 * AsyncFailedMessage and is forwarded to the recorded requester. The transport cache and the
 * active-actor count are static, so every instance in the process shares them.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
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
    internal class FileStreamingTargetActor : ReceiveActor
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
        /// Shared by all instances, this maps a transport ID to the local time its stream began to
        /// be consumed. ConsumeStream adds entries and DeleteFiles removes them; a repeated ID
        /// keeps its first time because TryAdd does not overwrite.
        /// </summary>
        private readonly static ConcurrentDictionary<string, DateTime> _transportCache = new ConcurrentDictionary<string, DateTime>();

        /// <summary>
        /// A read-only view of the shared cache for code outside the actor; it shows additions and
        /// removals as they happen.
        /// </summary>
        public static IReadOnlyDictionary<string, DateTime> TransportCache => _transportCache;

        /// <summary>
        /// active actor count
        /// </summary>
        private static int activeCount = 0;

        /// <summary>
        /// IStreamingReceiver
        /// </summary>
        private IStreamingReceiver _receiver;

        /// <summary>
        /// file transport sender
        /// </summary>
        private IActorRef _sender;

        /// <summary>
        /// constructor
        /// </summary>
        public FileStreamingTargetActor()
        {
            _logger = Context.GetLogger();
            // The dependency-injection provider registered on the actor system; each transfer
            // resolves its own IStreamingReceiver from it.
            _serviceProvider = Akka.DependencyInjection.ServiceProvider.For(Context.System).Provider;
            // PostStop cancels and disposes this source, which aborts a ParseSourceRef that is
            // still pending when the actor stops.
            _tokenSource = new CancellationTokenSource();
            Receives();
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        private void Receives()
        {
            //消息可能来自本地或者远端
            Receive<FileStreamingMessage>(file =>
            {
                // Sender and Self are captured here because they are not valid inside task
                // continuations that run after the handler returns. _sender becomes the
                // destination for later completion and failure messages.
                var target = Sender; var self = Self;
                _sender = target;

                //请求参数中的资源
                //初始化配置的接收器
                _receiver = _serviceProvider.GetRequiredService<IStreamingReceiver>();
                // InitReceiver binds the receiver to this actor's context and must run before
                // ParseSourceRef.
                _receiver.InitReceiver(Context);

                //解析传送过来的SourceRef
                var sourceStreamAsync = _receiver.ParseSourceRef(file.FileSourceRef, this._tokenSource.Token);

                // Only the transport ID is carried to the next step. If parsing fails, PipeTo
                // delivers a Status.Failure to this actor instead, which is handled below.
                sourceStreamAsync.PipeTo(self, success: () => new ReceiveFileTransportMessage()
                {
                    TransportId = file.TransportId
                });
            });

            Receive<ReceiveFileTransportMessage>(e =>
            {
                var self = Self;
                // The FileTransportCompleteMessage from ConsumeStream is sent back to this actor
                // unchanged, so WaitForComplete starts from the actor's own message handling. An
                // exception is logged by CatchAsyncFailed and arrives here as an
                // AsyncFailedMessage.
                ConsumeStream(e.TransportId).PipeTo(self, self,
                    (complete) => complete, exception =>
                    {
                        return CatchAsyncFailed(new AsyncFailedMessage()
                        {
                            Failure = exception,
                            Step = $"{nameof(Receive)}<{nameof(ReceiveFileTransportMessage)}>"
                        });
                    });
            });

            Receive<AsyncFailedMessage>(message =>
            {
                _logger.Error(message.Failure, "[FileStreamingActor] Streaming receiver actor {self} detects failure on step {step}", Self.Path, message.Step);
                // Forward keeps the current sender, so the requester sees the failure as coming
                // from whoever reported it to this actor.
                _sender.Forward(message);
            });

            //失败了，退出
            Receive<Status.Failure>(failure =>
            {
                _logger.Error(failure.Cause, "[FileStreamingActor] Streaming receiver actor {self} detects Status.Failure", Self.Path);
                // A raw Status.Failure is wrapped as an AsyncFailedMessage, so the requester only
                // has to handle one failure type.
                _sender.Forward(new AsyncFailedMessage()
                {
                    Failure = failure.Cause,
                    Step = $"{nameof(Receive)}<{nameof(Status.Failure)}>"
                });
            });

            //成功了，退出
            Receive<FileTransportCompleteMessage>(complete =>
            {
                // WaitForComplete is started but not awaited, so the actor keeps taking messages
                // while the receiver finishes.
                WaitForComplete(complete);
            });

            Receive<FileDeleteMessage>(del =>
            {
                // The task is not awaited; DeleteFiles sends its own reply to the requester.
                DeleteFiles(del.TransportId);
            });

        }


        /// <summary>
        /// 删除某次传输创建的文件
        /// </summary>
        /// <param name="transportId"></param>
        /// <returns></returns>
        private async Task DeleteFiles(string transportId)
        {
            // The ID leaves the cache before any file work, so it is gone from TransportCache even
            // if the deletion fails later.
            _transportCache.TryRemove(transportId, out var _);

            // The deleting actor also replaces _sender, so failures reported after this point go
            // to it rather than to whoever sent the files.
            var sender = Sender; _sender = sender;
            var self = Self;
            // The rest of the method runs on a thread-pool thread, so the recursive delete does
            // not hold up the actor; this is why Sender and Self were captured first.
            await TaskScheduler.Default.SwitchTo(alwaysYield: true);
            try
            {
                //不是路径则认为是ID，删除对应的目录
                if (!Path.IsPathRooted(transportId))
                {
                    //直接全删
                    var dir = GetDirectory(transportId, true);
                    // A rooted path skips deletion and goes straight to the reply. For an ID,
                    // GetDirectory creates the folder if it is missing, so Directory.Delete does
                    // not meet a missing directory. An ID that resolves outside the temp folder,
                    // such as one containing "..", makes CombineWithinDirectory throw.
                    _logger.Debug("[FileStreamingActor] delete directory {dir}", dir);
                    Directory.Delete(dir, true);
                }
                // The captured requester gets this reply even when nothing was deleted.
                sender.Tell(new FileTransportCompleteMessage());
            }
            catch (Exception e)
            {
                // The failure goes to this actor, which logs it and forwards it to _sender, which
                // is now the deleting actor.
                self.Tell(CatchAsyncFailed(new AsyncFailedMessage()
                {
                    Failure = e,
                    Step = $"{nameof(Receive)}<{nameof(FileDeleteMessage)}>"
                }));
            }
        }

        /// <summary>
        /// 消费文件流
        /// </summary>
        /// <param name="transportId"></param>
        /// <returns></returns>
        private async Task<FileTransportCompleteMessage> ConsumeStream(string transportId)
        {
            var start = DateTime.Now;
            // The local start time is recorded under this ID in the shared cache.
            _transportCache.TryAdd(transportId, start);

            //stream流的格式是:文件数量(int32:4),文件名大小(int32:4),文件名,文件大小(int64:8),文件二进制
            var targetFilePaths = new List<string>();
            // Stream layout: an int32 file count, then for each file an int32 name length, the
            // UTF-8 name, an int64 content length and exactly that many content bytes.
            // BitConverter decodes the integers in the machine's byte order.
            await _receiver.ConsumeStreamAsync(async stream =>
            {
                //读取文件数量
                var fileCount = await ReadBytes(stream, 4, (fileCountBuffer) => BitConverter.ToInt32(fileCountBuffer.Span))
                    .ConfigureAwait(false);

                // With a count of 2, the loop runs while the post-decremented value is 2 and then
                // 1. A count of 0 or a negative count writes nothing and yields an empty list.
                while (fileCount-- > 0)
                {
                    //读取文件名大小
                    var filenameLength = await ReadBytes(stream, 4, (filenameLengthBuffer) => BitConverter.ToInt32(filenameLengthBuffer.Span))
                        .ConfigureAwait(false);

                    //读取文件名
                    var filename = await ReadBytes(stream, filenameLength, (filenameBuffer) => Encoding.UTF8.GetString(filenameBuffer.Span))
                        .ConfigureAwait(false);

                    //读取文件二进制大小
                    var fileBytesLength = await ReadBytes(stream, 8, (fileBytesLengthBuffer) => BitConverter.ToInt64(fileBytesLengthBuffer.Span))
                        .ConfigureAwait(false);

                    //构造存放目标文件
                    var targetFilePath = CombineWithinDirectory(GetDirectory(transportId, true), filename);
                    // CombineWithinDirectory resolves the streamed name under this transport's
                    // folder and throws if the result lies outside it. FileMode.Create replaces an
                    // existing file, so a name repeated within one transfer keeps only its last
                    // content. The using declaration closes the file at the end of each pass.
                    using var fs = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write, FileShare.Write, 4096, FileOptions.WriteThrough | FileOptions.SequentialScan | FileOptions.Asynchronous);
                    _logger.Debug("[FileStreamingActor] write content to file {file}", targetFilePath);
                    // Exactly the announced length is copied, which leaves the stream positioned
                    // at the next file's header. A stream that ends early throws and ends the
                    // whole transfer.
                    await CopyFixedSizeToStream(stream, fileBytesLength, 1024, fs).ConfigureAwait(false);

                    // A path is added to the list only after its content has been fully written.
                    targetFilePaths.Add(targetFilePath);
                }

            })
                .ConfigureAwait(false);

            _logger.Debug("[FileStreamingActor] transport <ID:{id}> generates {count} files {files}", transportId, targetFilePaths.Count, string.Join(", ", targetFilePaths));

            // The array lists the written files in stream order and is piped to this actor as the
            // completion message.
            return new FileTransportCompleteMessage()
            {
                RemoteFilePaths = targetFilePaths.ToArray(),
            };

        }


        /// <summary>
        /// 获取某次传输上下文的存储目录
        /// </summary>
        /// <param name="transportId"></param>
        /// <param name="createIfNotExist"></param>
        /// <returns></returns>
        private string GetDirectory(string transportId, bool createIfNotExist = true)
        {
            //basedir是程序运行目录下的TransportTempFiles子目录
            //transportId是某次传输的根目录名
            var target = CombineWithinDirectory(GetTransportTempDir(), transportId);
            // With createIfNotExist set, the folder exists on return; with it cleared, the path is
            // only computed.
            if (createIfNotExist)
            {
                if (!Directory.Exists(target))
                {
                    Directory.CreateDirectory(target);
                }
            }
            return target;
        }

        /// <summary>
        /// 组合路径，并要求结果位于指定目录之下
        /// </summary>
        /// <param name="baseDir"></param>
        /// <param name="relative"></param>
        /// <returns></returns>
        private static string CombineWithinDirectory(string baseDir, string relative)
        {
            // Both paths are normalized with GetFullPath, so ".." segments are resolved before the
            // check. A rooted name replaces the base in Path.Combine and passes only if it lies
            // under the base.
            var basePath = Path.GetFullPath(baseDir);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relative));
            // Ending the prefix with a separator stops a sibling folder such as
            // TransportTempFilesX from passing. For example, base /app/TransportTempFiles with
            // a.bin gives /app/TransportTempFiles/a.bin, while ../x.bin resolves to /app/x.bin,
            // fails the ordinal, case-sensitive comparison and throws.
            var prefix = Path.EndsInDirectorySeparator(basePath) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new InvalidOperationException($"Path '{relative}' is not located under directory '{basePath}'");
            }
            return fullPath;
        }

        private async Task WaitForComplete(FileTransportCompleteMessage complete)
        {
            var self = Self;
            try
            {
                //让Reader读完数据，确保写入了本地文件
                await _receiver.ReceiveCompleted().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A failed wait is sent to this actor as an AsyncFailedMessage, which is then
                // forwarded to _sender.
                self.Tell(CatchAsyncFailed(new AsyncFailedMessage()
                {
                    Failure = e,
                    Step = $"{nameof(WaitForComplete)}"
                }));
            }
            finally
            {
                // The receiver is always closed and the completion message is always sent to
                // _sender, so a failed wait produces both a failure and a completion message.
                _receiver.Close();
                _sender.Tell(complete);
            }
        }

        /// <summary>
        /// 失败兜底
        /// </summary>
        /// <param name="failed"></param>
        /// <returns></returns>
        private AsyncFailedMessage CatchAsyncFailed(AsyncFailedMessage failed)
        {
            // The message is logged as a warning and returned unchanged, to be delivered to this
            // actor. Null-conditional access lets a null message or a missing failure still be
            // logged.
            _logger.Warning("[FileStreamingActor] receive [AsyncFailedMessage] on step: {step}, message: {message}. [StreamingTargetActor] may have stopped, and the message will be delivered to DeadLetters",
                failed?.Step, failed?.Failure?.Message);
            return failed;
        }
        protected override void PreStart()
        {
            // Interlocked is used because instances start and stop on different threads; the
            // logged value is the count after the change.
            _logger.Debug("[FileStreamingActor] Streaming receiver actor {self} has started, the number of currently active actors is {count}", Self.Path,
                Interlocked.Increment(ref activeCount));
            base.PreStart();
        }
        protected override void PostStop()
        {
            _logger.Debug("[FileStreamingActor] Streaming receiver actor {self} has stopped, the number of currently active actors is {count}", Self.Path,
                    Interlocked.Decrement(ref activeCount));
            // Cancelling first aborts a parse still in progress. The receiver is then closed, and
            // a failure in Close is logged instead of thrown, so base.PostStop still runs.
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
        private static string GetCodeBaseDirectory()
        {
            // CodeBase is a URI string. UriBuilder extracts its path, and UnescapeDataString turns
            // escapes such as %20 back into characters before the folder is taken.
            var assemblyCodeBase = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(assemblyCodeBase);
            var assemblyCodeBaseDirectory = Path
                .GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            return assemblyCodeBaseDirectory;
        }

        /// <summary>
        /// 传输文件的总目录名
        /// </summary>
        internal static string GetTransportTempDir()
        {
            // Every transport folder sits under this one TransportTempFiles folder beside the
            // executing assembly.
            return System.IO.Path.Combine(GetCodeBaseDirectory(), "TransportTempFiles");
        }

        /// <summary>
        /// 从流里面拷贝指定大小的数据到流里面
        /// </summary>
        /// <param name="source"></param>
        /// <param name="length"></param>
        /// <param name="bufferSize"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static async Task CopyFixedSizeToStream(Stream source, long length, int bufferSize, Stream target)
        {
            // The buffer is never larger than the content. For length 2500 and bufferSize 1024,
            // reads ask for 1024, 1024 and then 452 bytes. For length 0 the loop never runs and
            // nothing is written.
            var bufferLen = (int)Math.Min(length, bufferSize);

            // Rent may return a larger array, so only the first bufferLen bytes are used.
            var sharedBuffer = ArrayPool<byte>.Shared.Rent(bufferLen);
            var buffer = new Memory<byte>(sharedBuffer, 0, bufferLen);
            try
            {
                var remain = length;
                while (remain > 0)
                {
                    var read = (int)Math.Min(remain, bufferLen);
                    // ReadAsync may return fewer bytes than requested. Only the bytes actually
                    // read are written, and the loop repeats until the length is reached.
                    var actual = await source.ReadAsync(read == bufferLen ? buffer : buffer.Slice(0, read))
                                   .ConfigureAwait(false);

                    // If the stream ends before the length is reached, the loop stops and the
                    // check below throws with the number of bytes that arrived.
                    if (actual == 0) break;

                    remain -= actual;
                    await target.WriteAsync(buffer.Slice(0, actual)).ConfigureAwait(false);
                }
                if (remain > 0)
                {
                    throw new InvalidOperationException(
                        $"Expect to read {length} bytes of data, but only got {length - remain} bytes");
                }
            }
            finally
            {
                // The pooled array is returned on both success and failure.
                ArrayPool<byte>.Shared.Return(sharedBuffer);
            }
        }

        /// <summary>
        /// 从流中读取某一字段的二进制
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="length"></param>
        /// <param name="func"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private static async Task<T> ReadBytes<T>(Stream stream, int length, Func<Memory<byte>, T> func)
        {
            var sharedBuffer = ArrayPool<byte>.Shared.Rent(length);
            // The view is cut to exactly length bytes, because the pooled array may be longer.
            var buffer = new Memory<byte>(sharedBuffer, 0, length);
            try
            {
                var remain = length;
                var totalRead = 0;
                while (remain > 0)
                {
                    // Each read continues where the previous one stopped. For a 4-byte field that
                    // arrives as 3 bytes and then 1, the second read targets buffer.Slice(3).
                    var actual = await stream.ReadAsync(totalRead == 0 ? buffer : buffer.Slice(totalRead))
                                   .ConfigureAwait(false);

                    if (actual == 0) break;

                    remain -= actual;
                    totalRead += actual;
                }
                if (remain > 0)
                {
                    throw new InvalidOperationException(
                        $"Expect to read {length} bytes of data, but only got {length - remain} bytes");
                }
                // func receives exactly length bytes and must turn them into a value here. The
                // array goes back to the pool in finally, so the memory must not be kept.
                return func(buffer);
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(sharedBuffer);
            }
        }
    }
}
