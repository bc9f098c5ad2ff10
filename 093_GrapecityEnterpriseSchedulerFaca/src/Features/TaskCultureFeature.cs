namespace Grapecity.Enterprise.Scheduler.Facade.Features;

using System.Globalization;

/// <summary>
/// 当前任务的语言环境
/// </summary>
public class TaskCultureFeature
{
    /// <summary>
    /// 基础语言环境
    /// </summary>
    public CultureInfo? Culture { get; set; }

    /// <summary>
    /// UI语言环境
    /// </summary>
    public CultureInfo? UICulture { get; set; }
}
