using System.Collections.Concurrent;

namespace Grapecity.Enterprise.Scheduler.Common;

/// <summary>
///     不同类型的任务可以保存额外的信息, 这些信息即便在工作节点重启后处理类依然可以通过 ITaskInfoDescriptor.Get 方法获取到.
/// </summary>
public interface ITaskInfoDescriptor
{
    /// <summary>
    ///     依据KEY读取对应信息
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    object Get(string key);

    /// <summary>
    ///     保存任务描述信息用于重启时恢复上下文
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    void Save(string key, object value);

}
