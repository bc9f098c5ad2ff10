/*
 * Base for task kinds: each subclass supplies a UniqueType string, which ToString also returns.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Models
{
    public abstract class TaskType
    {
        protected TaskType()
        {
        }

        public abstract string UniqueType { get; }

        public override string ToString()
        {
            return UniqueType;
        }
    }
}
