/*
 * State of one entity's run: running, failed or successful.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    public enum EntityStatus
    {
        Running,   //开始执行
        Failed,     //执行失败
        Successful //执行成功
    }
}
