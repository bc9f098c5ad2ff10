/*
 * LoggingUserInfo holds the details recorded at login, and ConcurrenceModel adds display and raw
 * IP, modules and a browser session count for listing active users.
 */
using System;

namespace Belrovan.Server.License
{
    public class LoggingUserInfo
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserAgent { get; set; }
        public string Ip { get; set; }
        public DateTime? LoginDate { get; set; }
    }

    public class ConcurrenceModel : LoggingUserInfo
    {
        public string[] Modules { get; set; }
        public string IpAddress { get; set; }
        public string IpRaw { get; set; }
        public int BrowserCount { get; set; }
    }
}
