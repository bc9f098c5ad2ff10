using System;
using System.Threading;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    /// <summary>
    /// 数据集创建、刷新、保存等修改任务的接口
    /// </summary>

    public interface IDatasetTask
    {
        /// <summary>
        /// 任务Id
        /// </summary>
        string TaskId { get; }
        /// <summary>
        /// 任务开始时间
        /// </summary>
        DateTime? StartTime { get; }
        /// <summary>
        /// 任务结束时间
        /// </summary>
        DateTime? EndTime { get; }
        /// <summary>
        /// 任务状态 
        /// </summary>
        DatasetTaskStatus Status { get; }

        /// <summary>
        /// 注册任务结束后的回调方法（任务成功时会传回结果，任务失败时传出错误）
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        IDatasetTask PostAction(Action<DatasetTaskResult, CancellationToken> action);

        /// <summary>
        /// 添加信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        IDatasetTask AddInfo(string key, string value);

        /// <summary>
        /// 获取信息
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetInfo(string key);
        /// <summary>
        /// 取消任务
        /// </summary>
        void Cancel();

        /// <summary>
        /// 启动任务
        /// </summary>
        void Start();

        /// <summary>
        /// 阻塞直到任务结束
        /// </summary>
        /// <param name="cancelToken"></param>
        void Wait(CancellationToken cancelToken);

        /// <summary>
        /// 任务失败时的异常信息全文
        /// </summary>
        string ExceptionFullMessage { get; }

        /// <summary>
        /// 任务失败时错误信息关联的语言资源的key
        /// </summary>
        string ErrorMessageKey { get; }
    }
}
