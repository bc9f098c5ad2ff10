namespace Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;

using Newtonsoft.Json.Linq;

/// <summary>
/// 任务数据
/// </summary>
public class ExecutableTaskDTO
{
    /// <summary>
    /// 任务Id
    /// </summary>
    public string TaskId { get; set; } = null!;

    /// <summary>
    /// 任务内容
    /// </summary>
    public JObject? TaskInfo { get; set; }

    /// <summary>
    /// 触发器类型
    /// </summary>
    public TriggerType TriggerType { get; set; }

    /// <summary>
    /// 每种触发器的参数
    /// </summary>
    public JArray? TriggerArguments { get; set; }

    /// <summary>
    /// 循环参数
    /// </summary>
    public JobMeta? Meta { get; set; }
}
