/*
 * Converts user-facing log level names into the level names expected by Akka and by Java services,
 * and compares an address with the cluster host of a 6.0 system config. Unknown level names pass
 * through unchanged in both converters.
 */
using System.Collections.Generic;

namespace ConfigMigration.Configuration
{
    public static class Utils
    {
        public const string LoopbackUrl = "http://localhost:51910";

        /// <summary>
        /// Lookup ignores case, so "Warning" and "WARNING" both map to "WARNING".
        /// </summary>
        private static IDictionary<string, string> _loglevelDict = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            {"verbose", "DEBUG"},
            {"debug", "DEBUG"},
            {"information", "INFO"},
            {"warning", "WARNING"},
            {"error", "ERROR"},
            {"fatal", "ERROR"}
        };

        /// <summary>
        /// Blank or whitespace input gives "INFO". "Fatal" maps to "ERROR", while an unlisted name
        /// such as "Trace" is returned as given.
        /// </summary>
        public static string ConvertToAkkaLogLevel(string loglevel)
        {
            if (string.IsNullOrWhiteSpace(loglevel)) return "INFO";
            if (_loglevelDict.TryGetValue(loglevel, out string result))
            {
                return result;
            }
            else
            {
                return loglevel;
            }

        }
        public const string JavaServiceLogOutputTemplate = "%date{yyyy-MM-dd HH:mm:ss.SSSZZZ} [%level{WARN=WRN, DEBUG=DBG, length=3}] %X{CorrId} %class %m%n%exception";

        private static IDictionary<string, string> _javaLogLevelDict = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            {"verbose", "TRACE"},
            {"debug", "DEBUG"},
            {"information", "INFO"},
            {"warning", "WARN"},
            {"error", "ERROR"},
            {"fatal", "FATAL"}
        };

        public static string ConvertToJavaLogLevel(string logLevel)
        {
            // Only null or empty input gives "INFO". A whitespace-only value falls through and is
            // returned unchanged, unlike in ConvertToAkkaLogLevel.
            if (string.IsNullOrEmpty(logLevel)) return "INFO";
            if (_javaLogLevelDict.TryGetValue(logLevel, out string result))
            {
                return result;
            }
            else
            {
                return logLevel;
            }
        }
        public static bool EqualToClusterNodeIp(string ip, IConfigNode root)
        {
            string nodeIp = ((V60.SystemConfig)root).Cluster.Host;

            if (nodeIp == "127.0.0.1" && ip == "localhost") return true;
            return string.Equals(nodeIp, ip);
        }
    }
}
