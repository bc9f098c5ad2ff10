/*
 * Writes timestamped lines for the MongoDB data source to ../logs/mongo.log, resolved against the
 * working directory. Each line carries a time, a short level tag mapped from LogLevel, and a
 * module tag. The *Text methods only format such lines and return them, while Debug, Information,
 * Warning, Error and Log(string) append to the file. Appending happens only if the file already
 * exists, so nothing is written until it is created. After each write the file is rolled over once
 * it reaches the size limit, and any failure while writing is swallowed.
 */
using MongoDB.Libmongocrypt;
using System;
using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Impl
{
    internal static class MongoDBLogger
    {
        private static readonly string LogFolder = "../logs";
        private static readonly string LogFile = $@"{LogFolder}/mongo.log";
        /// <summary>
        /// The limit is 10 MB (10 * 1024 * 1024 bytes). It is checked after each write, so a file
        /// can exceed it by its last entry.
        /// </summary>
        private static readonly int MaxFileSize = 10 * 1024 * 1024;
        private static readonly string ModuleName = "[MongoDBDataSource]";

        /// <summary>
        /// TRACE is tagged as debug, and levels not listed fall back to the info tag.
        /// </summary>
        private static string GetLogLevel(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.MONGOCRYPT_LOG_LEVEL_ERROR:
                    return "[ERR]";
                case LogLevel.MONGOCRYPT_LOG_LEVEL_INFO:
                    return "[INF]";
                case LogLevel.MONGOCRYPT_LOG_LEVEL_TRACE:
                    return "[DBG]";
                case LogLevel.MONGOCRYPT_LOG_LEVEL_WARNING:
                    return "[WAR]";
                case LogLevel.MONGOCRYPT_LOG_LEVEL_FATAL:
                    return "[FTL]";
                default:
                    return "[INF]";
            }
        }

        private static string GetTime()
        {
            // Local time, to the ten-thousandth of a second.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff");
        }

        private static string GetLog(LogLevel level, string message)
        {
            return GetTime() + " " + GetLogLevel(level) + " " + ModuleName + " " + message + Environment.NewLine;
        }

        /// <summary>
        /// Once the limit is reached, the current file is renamed with a timestamp suffix and an
        /// empty file is created in its place. Without the new file, later writes would stop,
        /// because logging requires the file to exist.
        /// </summary>
        private static void CheckFileSize()
        {
            var fileInfo = new FileInfo(LogFile);

            if (fileInfo.Length >= MaxFileSize)
            {
                File.Move(LogFile, LogFolder + "/mongo." + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-ffff") + ".log");
                File.Create(LogFile).Dispose();
            }
        }

        /// <summary>
        /// When an exception is given, its type, message and stack trace follow the formatted line
        /// as separate lines.
        /// </summary>
        private static void Log(LogLevel level, string message, Exception e = null)
        {
            try
            {
                if (File.Exists(LogFile))
                {
                    var text = GetLog(level, message);
                    File.AppendAllText(LogFile, text);

                    if (e != null)
                    {
                        var lines = new System.Collections.Generic.List<string>
                        {
                            e.GetType().FullName,
                            e.Message,
                            e.StackTrace
                        };

                        File.AppendAllLines(LogFile, lines);
                    }

                    CheckFileSize();
                }
            }
            catch
            {

            }
        }

        public static string DebugText(string message)
        {
            return GetLog(LogLevel.MONGOCRYPT_LOG_LEVEL_TRACE, message);
        }

        public static string InformationText(string message)
        {
            return GetLog(LogLevel.MONGOCRYPT_LOG_LEVEL_INFO, message);
        }

        public static string WarningText(string message)
        {
            return GetLog(LogLevel.MONGOCRYPT_LOG_LEVEL_WARNING, message);
        }

        /// <summary>
        /// Builds the same text that Error would write, exception lines included, but only returns
        /// it.
        /// </summary>
        public static string ErrorText(string message, Exception e = null)
        {
            var text = new StringBuilder();
            text.Append(GetLog(LogLevel.MONGOCRYPT_LOG_LEVEL_ERROR, message));
            if (e != null)
            {
                text.AppendLine(e.GetType().FullName);
                text.AppendLine(e.Message);
                text.AppendLine(e.StackTrace);
            }
            return text.ToString();
        }

        public static void Debug(string message)
        {
            Log(LogLevel.MONGOCRYPT_LOG_LEVEL_TRACE, message);
        }

        public static void Information(string message)
        {
            Log(LogLevel.MONGOCRYPT_LOG_LEVEL_INFO, message);
        }

        public static void Warning(string message)
        {
            Log(LogLevel.MONGOCRYPT_LOG_LEVEL_WARNING, message);
        }

        public static void Error(string message, Exception e = null)
        {
            Log(LogLevel.MONGOCRYPT_LOG_LEVEL_ERROR, message, e);
        }

        /// <summary>
        /// Appends text that is already formatted, e.g. from the *Text methods, with no timestamp
        /// or newline added.
        /// </summary>
        public static void Log(string logs)
        {
            try
            {
                if (File.Exists(LogFile))
                {
                    File.AppendAllText(LogFile, logs);
                    CheckFileSize();
                }
            }
            catch { }
        }
    }
}
