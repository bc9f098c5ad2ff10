/*
 * Numeric codes for pipeline and cache-load failures, consecutive from 100001 to 100015, so each
 * name maps to a distinct value.
 */
namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;

internal static class ErrorCodes
{
    /// <summary>
    /// The first three codes cover pipeline compilation, stage runtime errors and incomplete runs;
    /// the rest cover node lookup, SQL, files and data conversion.
    /// </summary>
    public const int PipelineCompileFailed = 100001;
    public const int PipelineStageRuntimeError = 100002;
    public const int PipelineNotCompleted = 100003;
    public const int CannotGetMonetDbNode = 100004;
    public const int ModelDocumentIdIsEmpty = 100005;
    public const int CannotRebuild = 100006;
    public const int InvalidMonetDbSql = 100007;
    public const int ExecuteInitMonetDbSqlFailed = 100008;
    public const int FailedToCreateLocalFiles = 100009;
    public const int FailedToTransportFiles = 100010;
    public const int InvalidRowBasedData = 100011;
    public const int InvalidClrTypeName = 100012;
    public const int InvalidConversion = 100013;
    public const int EntityRecordFailed = 100014;
    public const int UnknownRuntimeError = 100015;
}
