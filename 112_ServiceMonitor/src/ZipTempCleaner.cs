/*
 * Deletes files older than 60 minutes from the backup, upgrade and log temp directories. Start
 * runs one pass at once and then one pass per timer tick. Dispose sets a flag that each pass
 * checks before every file, so a pass in progress stops early.
 */
using Serilog;
using System;
using System.Timers;
using ServiceMonitor.Utils;
using System.IO;

namespace ServiceMonitor
{
    public class ZipTempCleaner : IDisposable
    {
        private System.Timers.Timer Timer;

        public bool IsDisposed { get; private set; }

        public ZipTempCleaner()
        {
            Timer = new System.Timers.Timer();
            // 360000 ms means 6 minutes between passes.
            Timer.Interval = 360000;
        }

        public void Start()
        {
            Timer.Enabled = true;
            Timer.Elapsed += (sender, args) =>
            {
                ClearTempDir();
            };
            // This first pass runs synchronously on the caller's thread; later passes run in the
            // timer's thread-pool callbacks.
            ClearTempDir();
        }

        private void ClearTempDir()
        {
            ClearTempDirCore(TempUtils.BackupTempDirName);
            ClearTempDirCore(TempUtils.UpgradeTempDirName);
            ClearTempDirCore(TempUtils.LogTempDirName);
        }

        private void ClearTempDirCore(string path)
        {
            var root = new DirectoryInfo(path);
            if(!root.Exists || IsDisposed)
            {
                return;
            }

            DateTime now = DateTime.Now;
            // Searches subdirectories too, but deletes only files and leaves the directories in
            // place.
            var files = root.GetFiles("*", SearchOption.AllDirectories);
            foreach (var fileInfo in files)
            {
                if(IsDisposed)
                {
                    return;
                }
                // Example: a file last written at 10:00 is deleted by the first pass at or after
                // 11:00 local time; a failed delete is logged and the loop goes on.
                if (now - fileInfo.LastWriteTime >= TimeSpan.FromMinutes(60))
                {
                    try
                    {
                        fileInfo.Delete();
                        Log.Debug($"Delete temp file '{fileInfo.FullName}'.");
                    }
                    catch (Exception err)
                    {
                        Log.Error(err, $"Delete temp file '{fileInfo.FullName}' failed.");
                    }
                }
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
            Timer.Dispose();
        }
    }
}
