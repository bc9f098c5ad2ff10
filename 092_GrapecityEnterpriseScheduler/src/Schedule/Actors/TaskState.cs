/*
 * Named task states; their underlying values follow declaration order, so Idle is 0 and BeforeStop
 * is 11.
 */
namespace Grapecity.Enterprise.Scheduler.Schedule.Actors;

public enum TaskState
{
    Idle,
    Pending,
    Initialize,
    Created,
    Scheduling,
    Scheduled,
    WaitingForRunner,
    Running,
    WaitingForSubTasks,
    ReadingResult,
    Verifying,
    BeforeStop
}
