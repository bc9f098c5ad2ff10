using System;

namespace Grapecity.Enterprise.Scheduler.Facade.Models.Schedule
{
    /// <summary>
    /// Worker의 정보입니다.
    /// </summary>
    public sealed class WorkerInfo
    {
        /// <summary>
        /// Worker의 ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Worker의 Url
        /// </summary>
        public Uri Url { get; set; }

        /// <summary>
        /// Worker의 마지막 보고 일시
        /// </summary>
        public DateTime LastSeen { get; set; }

        /// <summary>
        /// Worker가 진행중인 작업 수
        /// </summary>
        public int TasksInProgress { get; set; }

        /// <summary>
        /// Worker의 표시 이름
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Worker의 특징(e.g. CAN, CAN.CIS, UMX)
        /// </summary>
        public string[] Specializations { get; set; }
    }
}
