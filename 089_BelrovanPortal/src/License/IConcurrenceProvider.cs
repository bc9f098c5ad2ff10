/*
 * Defines the user-and-IP key the concurrence provider uses, and the login and status records it
 * stores and reports.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace Belrovan.Portal.License
{
    public struct UserIdentity
    {
        public UserIdentity(string userId, string ip)
        {
            this.UserId=userId; 
            this.Ip=ip; 
        }

        public string UserId{ get; set; }

        public string Ip { get; set; }

        public override string ToString()
        {
            return UserId + "$" + Ip;
        }
    }

    public class LoggingUserInfo
    {
        public string UserId { get; set; }

        public string UserName { get; set; }

        public string UserAgent { get; set; }

        public string Ip { get; set; }

        public DateTime? LoginDate { get; set; }
    }

    public class ConcurrenceModel: LoggingUserInfo
    {
        public string[] Modules { get; set; }

        public string IpAddress { get; set; }
        public string IpRaw { get; set; }
        /// <summary>
        /// Number of live sessions counted for this user-and-IP key.
        /// </summary>
        public int BrowserCount { get; set; }
    }
}
