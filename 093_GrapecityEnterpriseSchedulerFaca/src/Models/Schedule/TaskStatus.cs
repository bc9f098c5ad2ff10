/*
 * Task lifecycle states, listed from NotStarted through result reading and verification to
 * outcomes.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Models.Schedule
{
    public enum TaskStatus
    {
        NotStarted,
        WaitingForActivation,
        WaitingToRun,
        Started,
        ReadingResult,
        Verifying,
        Canceled,
        Failed,
        Finished
    }
}
