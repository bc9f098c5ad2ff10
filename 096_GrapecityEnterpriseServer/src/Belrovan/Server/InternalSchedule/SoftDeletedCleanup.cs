using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Belrovan.Server.InternalSchedule
{
    /// <summary>
    /// The task type of the server's own soft-deleted-documents cleanup (SoftDeletedCleanupProcessor,
    /// registered as local processor "cot-soft-deleted-cleanup"), in the form of the scheduler
    /// facade's built-in task types (093 TaskTypeEqualityComparer.cs: RptExport, DatasetCleanup…).
    /// </summary>
    public sealed class SoftDeletedCleanup : TaskType
    {
        private SoftDeletedCleanup() { }

        public override string UniqueType => "SoftDeletedCleanup";

        public static SoftDeletedCleanup Instance { get; } = new SoftDeletedCleanup();
    }
}
