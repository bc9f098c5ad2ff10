/*
 * Defines the lifecycle states a controlled service can report: starting, running or stopped.
 */
using Akka.Actor;
using Akka.Util.Internal;
using ServiceMonitor.Utils;
using System.Net.Http;
using ServiceMonitor.Events;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Microsoft.Extensions.Logging;

namespace ServiceMonitor
{
    /// <summary>
    /// Values are fixed at 0, 1 and 2, so anything that stores or compares the number depends on
    /// them.
    /// </summary>
    public enum ControledServiceStatus
    {
        /// <summary>
        /// 启动中
        /// </summary>
        Starting = 0,

        /// <summary>
        /// 运行中
        /// </summary>
        Running = 1,

        /// <summary>
        /// 停止
        /// </summary>
        Stopped = 2,
    }

}
