/*
 * Base listener contract exposing only a name.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.TaskListener
{
    public interface IListener
    {
        string Name { get; }
    }
}
