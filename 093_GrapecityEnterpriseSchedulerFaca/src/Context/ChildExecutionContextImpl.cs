/*
 * A child-task context that shares its parent's storage under its own task id; the parent must be
 * an ExecutionContextImpl, or the constructor's cast throws.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Context
{
    internal class ChildExecutionContextImpl : ExecutionContextImpl, IChildExecutionContext
    {
        private readonly IExecutionContext _parent;

        internal ChildExecutionContextImpl(string taskId, IExecutionContext parent)
            : base(taskId, ((ExecutionContextImpl)parent).Storage)
        {
            _parent = parent;
        }

        /// <summary>
        /// 父级上下文
        /// </summary>
        public IExecutionContext Parent => _parent;
    }
}
