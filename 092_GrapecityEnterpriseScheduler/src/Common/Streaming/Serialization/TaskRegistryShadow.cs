/*
 * Flat, serializable form of a task registry, used by the registry converters.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization
{
    public class TaskRegistryShadow
    {
        public string Identity { get; set; }

        public TaskType Type { get; set; }

        /// <summary>
        /// Nullable so JSON without this field reads as null.
        /// </summary>
        public bool? IsLocal { get; set; }
    }
}
