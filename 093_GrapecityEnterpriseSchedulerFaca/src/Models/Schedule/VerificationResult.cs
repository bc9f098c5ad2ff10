/*
 * Whether a verification passed, with a TaskError for the failure.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Models.Schedule
{
    public sealed class VerificationResult
    {
        public bool Correct { get; set; }
        public TaskError Error { get; set; }
    }
}
