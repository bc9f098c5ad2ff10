namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;

/// <summary>
/// Codes for pipeline failures. They must stay unique and unchanged.
/// </summary>
internal static class ErrorCodes
{
    public const int PipelineCompileFailed = 100001;
    public const int PipelineStageRuntimeError = 100002;
    public const int PipelineNotCompleted = 100003;
}
