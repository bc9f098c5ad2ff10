namespace Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;

using Newtonsoft.Json.Linq;

/// <summary>
/// quartz任务
/// </summary>
public class QuartzTaskDTO
{
    /// <summary>
    /// Quartz任务Id
    /// </summary>
    public string Id { get; set; } = null!;

    /// <summary>
    /// 任务Id
    /// </summary>
    public string? TaskId { get; set; }

    /// <summary>
    /// 任务信息
    /// </summary>
    public JObject? TaskInfo { get; set; }

    /// <summary>
    /// 触发次数
    /// </summary>
    public int Count { get; set; }
}
