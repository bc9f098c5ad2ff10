/*
 * Distinguishes triggers that fire once from those that recur.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Models.Quartz
{
    public enum TriggerType
    {
        Once,
        Recurring
    }
}
