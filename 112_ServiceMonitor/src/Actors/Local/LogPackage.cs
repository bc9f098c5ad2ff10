using System.Text.RegularExpressions;
using Akka.Actor;
using Akka.IO;
using Akka.Streams;
using Akka.Streams.Dsl;
using ServiceMonitor.Utils;
using SharedMessages;
using SharedMessages.Actors.ErrorCode;
using SharedMessages.Actors.SerializationData;

namespace ServiceMonitor.Actors.Local
{
    /// <summary>
    /// Packs this node's log folders (and, when asked, its settings file) into a zip under the log
    /// temp folder and offers it as a stream the asker pulls.
    /// </summary>
    public static class LogPackage
    {
        public static string Create(GetLogs msg)
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(TempUtils.LogTempDirName);
            var zipPath = Path.GetFullPath(Path.Combine(TempUtils.LogTempDirName, $"logs_{DateTime.Now:yyyyMMddHHmmss}_{Guid.NewGuid():N}.zip"));
            var modules = msg.Modules == null || msg.Modules.Count == 0 || msg.Modules.Contains(DownloadableModuleName.All) || msg.Modules.Contains(DownloadableModuleName.Logs)
                ? new List<DownloadableModuleName> { DownloadableModuleName.Default }
                : msg.Modules;
            var pattern = string.IsNullOrEmpty(msg.Pattern) ? null : new Regex(msg.Pattern);

            var entries = new Dictionary<string, string>();
            foreach (var module in modules)
            {
                if (!ServiceUtils.ModulePathCache.TryGetValue(module, out var relative)) continue;
                var dir = Path.GetFullPath(Path.Combine(baseDir, "..", relative));
                if (!Directory.Exists(dir)) continue;
                foreach (var file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (pattern != null && !pattern.IsMatch(Path.GetFileName(file))) continue;
                    entries[file] = Path.GetRelativePath(Path.GetFullPath(Path.Combine(baseDir, "..")), file);
                }
            }
            if (msg.IsDownSystemConf && File.Exists(ConfigManager.GetCyravexConfPath()))
            {
                var conf = Path.Combine(TempUtils.LogTempDirName, $"Cyravex_{Guid.NewGuid():N}.conf");
                File.WriteAllText(conf, ConfigManager.CreateNewEmptyConfig_WithDesensitization());
                entries[Path.GetFullPath(conf)] = "Cyravex.conf";
            }
            if (msg.IsDownSystemInfo)
            {
                var info = Path.Combine(TempUtils.LogTempDirName, $"SystemInfo_{Guid.NewGuid():N}.txt");
                File.WriteAllText(info, $"{OSInfo.Platform()}{Environment.NewLine}{OSInfo.Details()}");
                entries[Path.GetFullPath(info)] = "SystemInfo.txt";
            }

            using (System.IO.Compression.ZipFile.Open(zipPath, System.IO.Compression.ZipArchiveMode.Create)) { }
            ZipUtils.AppendEntry(entries, zipPath);
            return zipPath;
        }

        /// <summary>
        /// Replies to the asker with a stream reference of the zip, or with the error.
        /// </summary>
        public static void Reply(GetLogs msg, IActorRef sender, IActorContext context)
        {
            try
            {
                var zipPath = Create(msg);
                var file = new FileInfo(zipPath);
                var description = new PushDescription { Name = file.Name, Id = Guid.NewGuid().ToString(), FileSize = file.Length, Sha256 = Sha256Utils.Encrypt(file) };
                var materializer = context.System.Materializer();
                FileIO.FromFile(file).RunWith(StreamRefs.SourceRef<ByteString>(), materializer)
                    .PipeTo(sender, success: sourceRef => new Result<Pushed<ISourceRef<ByteString>>>
                    {
                        Data = new Pushed<ISourceRef<ByteString>> { Module = DownloadableModuleName.Logs, Description = description, SourceRef = sourceRef }
                    });
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Pack logs failed.");
                sender.Tell(new Result<Pushed<ISourceRef<ByteString>>> { Success = false, Errors = { new ResultError { ErrorCode = AgentManageMentErrorCode.Source_Is_Not_Avaliable, ErrorMessage = e.Message } } });
            }
        }
    }
}
