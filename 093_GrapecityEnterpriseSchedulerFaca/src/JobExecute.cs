/*
 * Asynchronous job callback taking task id, task info and job id strings.
 */
namespace Grapecity.Enterprise.Scheduler.Facade
{
    public delegate Task JobExecute(string taskId, string taskInfo, string jobId);
}
