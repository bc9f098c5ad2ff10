/*
 * Lists seven job states: running, cancelled, failed, and the stages of sending a result.
 */
namespace Grapecity.Enterprise.LongRunningTask
{
    public enum LRTJobStatus
    {
        Running,
        Cancelled,
        JobFailed,
        ResultReady,
        TransmittingResult,
        ResultTransmitted,
        ResultTransmissionFailed
    }
}
