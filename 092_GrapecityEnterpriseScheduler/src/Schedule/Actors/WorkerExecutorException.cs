/*
 * Exception that carries a message plus the affected task's ID and a timestamp, both set after
 * construction.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;
using System;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    public class WorkerExecutorException : Exception
    {
        public WorkerExecutorException(string message) : base(message) { }

        public TaskID TaskID { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
