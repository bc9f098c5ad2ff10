/*
 * Disposable handle that hands out a stream for reading a task result.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Models
{
    public interface IReadResultDirective:IDisposable
    {
        Stream GetStream();
    }
}
