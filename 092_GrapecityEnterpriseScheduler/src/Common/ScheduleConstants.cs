using System;

namespace Grapecity.Enterprise.Scheduler.Common
{
    /// <summary>
    /// Timeouts shared by the schedule, proxy and worker actors.
    /// </summary>
    internal static class ScheduleConstants
    {
        /// <summary>
        /// Time allowed to resolve a remote actor, and the idle period before an actor without
        /// processors stops itself.
        /// </summary>
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Delay before a terminated remote executor is reported, so a late CompleteTaskMessage
        /// can still arrive first.
        /// </summary>
        public static readonly TimeSpan TerminateDelay = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Time to wait for an actor system to terminate before forcing it.
        /// </summary>
        public static readonly TimeSpan ShutdownTimeout = TimeSpan.FromSeconds(30);
    }
}
