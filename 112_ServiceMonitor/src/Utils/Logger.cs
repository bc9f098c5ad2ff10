using System;
using System.Collections.Generic;
using System.Text;

namespace ServiceMonitor.Utils
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Cap on the in-memory history; the oldest entry is dropped once it is reached.
        /// </summary>
        private const int CACHE_LOGS_COUNT = 100;
        private static Queue<string> recentlyLogs = new Queue<string>();
        /// <summary>
        /// 内存中记录的日志
        /// </summary>
        public static string Output
        {
            // Takes the same lock as the writer, so reading never overlaps a write to the queue.
            get
            {
                StringBuilder sb = new StringBuilder();
                lock (recentlyLogs)
                {
                    foreach (var log in recentlyLogs)
                    {
                        sb.Append(log + System.Environment.NewLine);
                    }
                }
                return sb.ToString();
            }

        }


        /// <summary>
        /// 记录信息
        /// </summary>
        public static void LogInfomation(string message)
        {
            WriteMemoryLog($"[{DateTime.Now}] {message}");
            // The double braces leave a literal {CyravexServiceMonitor} placeholder, which Serilog
            // fills with the extra argument.
            Serilog.Log.Information($"{message} {{CyravexServiceMonitor}}", "Cyravex Service Monitor");
        }

        /// <summary>
        /// 记录错误信息
        /// </summary>
        public static void LogError(string message)
        {
            WriteMemoryLog($"[{DateTime.Now}] {message}");
            Serilog.Log.Error($"{message} {{CyravexServiceMonitor}}", "Cyravex Service Monitor");
        }

        private static void WriteMemoryLog(string message)
        {
            // Locks the queue itself so the count check and enqueue run as one step.
            lock (recentlyLogs)
            {
                if (recentlyLogs.Count == CACHE_LOGS_COUNT)
                {
                    recentlyLogs.Dequeue();
                }
                recentlyLogs.Enqueue(message);
            }
        }
    }
}
