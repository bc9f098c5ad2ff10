/*
 * Execution context that also exposes the context it hangs under as Parent.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Context
{
    public interface IChildExecutionContext : IExecutionContext
    {
        IExecutionContext Parent { get; }
    }
}
