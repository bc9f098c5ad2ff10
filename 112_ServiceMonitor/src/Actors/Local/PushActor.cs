using Akka.Actor;
using Akka.IO;
using Akka.Streams;
using Akka.Streams.Dsl;
using Serilog;
using ServiceMonitor.Utils;
using SharedMessages;
using SharedMessages.Actors.ErrorCode;
using SharedMessages.Actors.SerializationData;

namespace ServiceMonitor.Actors.Local
{
    /// <summary>
    /// Receives a module package pushed to this node as a stream, stores it in the upgrade temp
    /// folder and checks it against the pushed size and SHA-256.
    /// </summary>
    public class PushActor : ReceiveActor
    {
        public PushActor()
        {
            Receive<Pushed<ISourceRef<ByteString>>>(msg =>
            {
                var sender = Sender;
                var description = msg.Description ?? PushDescription.None;
                var (_, _, upgradingFilePath) = ServiceUtils.GetUpgradingFileAndDirectoryInfo(msg.Module, Path.GetFileNameWithoutExtension(description.Name));
                var file = new FileInfo(upgradingFilePath);
                msg.SourceRef.Source.RunWith(FileIO.ToFile(file), Context.System.Materializer()).ContinueWith(t =>
                {
                    if (t.IsFaulted || !t.Result.WasSuccessful) return Failed(t.Exception?.GetBaseException().Message ?? "Transfer failed.");
                    file.Refresh();
                    if (description.FileSize > 0 && file.Length != description.FileSize) return Failed("The received size differs from the pushed one.");
                    if (!string.IsNullOrEmpty(description.Sha256) && !string.Equals(Sha256Utils.Encrypt(file), description.Sha256, StringComparison.OrdinalIgnoreCase)) return Failed("The received file's checksum differs from the pushed one.");
                    Log.Information($"Received package '{file.FullName}' for module {msg.Module}.");
                    return new Result<bool> { Data = true };
                }).PipeTo(sender);
            });
        }

        private static Result<bool> Failed(string message)
        {
            Log.Error($"Receiving a pushed package failed: {message}");
            return new Result<bool> { Success = false, Data = false, Errors = { new ResultError { ErrorCode = AgentManageMentErrorCode.Cant_Push, ErrorMessage = message } } };
        }

        public static Props CreateProps() => Props.Create(() => new PushActor());
    }
}
