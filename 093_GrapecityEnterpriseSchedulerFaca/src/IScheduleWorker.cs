/*
 * Worker lifecycle contract with a stop-token registration and a start call.
 */
namespace Grapecity.Enterprise.Scheduler.Facade
{
    public interface IScheduleWorker
    {
        void RegisterStop(CancellationToken stopToken);

        void Start();
    }
}
