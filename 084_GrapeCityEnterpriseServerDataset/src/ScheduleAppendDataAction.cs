namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// 数据集增量数据同步方式
    /// </summary>
    public enum ScheduleAppendDataAction
    {
        /// <summary>
        /// 增量追加
        /// </summary>
        Append = 0,
        /// <summary>
        /// 全量覆盖
        /// </summary>
        Overwrite = 1
    }
}
