/*
 * Static wrapper that holds one ILogger shared by the whole assembly and forwards messages at
 * fixed levels; until Init supplies a non-null logger, every call is silently dropped.
 */
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider
{
    public static class Logger
    {
        /// <summary>
        /// Shared by all callers, so the most recent Init wins, including a call with null, which
        /// turns logging off.
        /// </summary>
        private static ILogger? _logger;

        public static void Init(ILogger? logger)
        {
            _logger = logger;
        }

        private static void Log(LogLevel level, string msg, params object[] args)
        {
            if (_logger != null)
            {
                // msg is passed as a message template, so braces in it are read as placeholders
                // for args.
                _logger.Log(level, msg, args);
            }
        }

        public static void Debug(string msg, params object[] args)
        {
            Log(LogLevel.Debug, msg, args);
        }

        public static void Information(string msg, params object[] args)
        {
            Log(LogLevel.Information, msg, args);
        }

        public static void Error(string msg, params object[] args)
        {
            Log(LogLevel.Error, msg, args);
        }

        public static void Exception(Exception e, string msg, params object[] args)
        {
            if (_logger != null)
            {
                _logger.LogError(e, msg, args);
            }
        }
    }
}
