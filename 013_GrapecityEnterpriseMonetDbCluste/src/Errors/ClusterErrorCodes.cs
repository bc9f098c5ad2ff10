/*
 * Declares the integer error codes used across the cluster, split into client-side and server-side
 * groups.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Errors;

internal class ClusterErrorCodes
{
    #region client error codes

    /// <summary>
    /// Client codes run in sequence from 100000001 to 100000013, and no value repeats within the
    /// class, so each code points to a single failure.
    /// </summary>
    public const int Client_NodeNotFound = 100000001;

    public const int Client_SchemaFoundOnInactiveNode = 100000002;

    public const int Client_SchemaNotFoundOnActiveNode = 100000003;

    public const int Client_SchemaNotExist = 100000004;

    public const int Client_OperationCanceled = 100000005;

    public const int Client_ClientInernalError = 100000006;

    public const int Client_SystemShutdown = 100000007;

    public const int Client_NodeOffline = 100000008;

    public const int Client_ConfirmLockFailed = 100000009;

    public const int Client_NodeUpFailed = 100000010;

    public const int Client_Unavailable = 100000011;

    public const int Client_DbMetaNotFound = 100000012;
    public const int Client_SchemaMetaNotFound = 100000013;

    #endregion

    #region server error codes

    /// <summary>
    /// Server codes start at 200000001, so the leading digit tells a server code from a client one.
    /// </summary>
    public const int Server_MonetDbProcessNotStart = 200000001;

    public const int Server_MonetDbError = 200000002;

    public const int Server_OperationCanceled = 200000003;

    public const int Server_CannotAcquireLock = 200000004;

    public const int Server_ServerInternalError = 200000005;

    public const int Server_ReleaseLockFailed = 200000006;

    public const int Server_CheckLockFailed = 200000007;

    public const int Server_MonetDbInMaintenance = 200000008;

    #endregion
}
