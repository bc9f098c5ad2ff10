using System.Threading;

namespace Grapecity.Enterprise.CotWorker.Services
{
    /// <summary>
    /// task对象
    /// </summary>
    internal class TaskInfo
    {
        /// <summary>
        /// task取消对象
        /// </summary>
        public CancellationTokenSource Cts { get; set; }

        /// <summary>
        /// task编号
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// task完成时间
        /// </summary>
        public System.DateTime? FinishTime { get; set; }
    }
}
