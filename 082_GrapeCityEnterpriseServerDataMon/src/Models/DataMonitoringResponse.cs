using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// Reply of every data monitoring endpoint: Result on success, ErrorCode, ErrorDataDict and
    /// InnerError on failure.
    /// </summary>
    public class DataMonitoringResponse
    {
        public bool Success { get; set; }

        public object Result { get; set; }

        public int ErrorCode { get; set; }

        public Dictionary<string, string> ErrorDataDict { get; set; } = new Dictionary<string, string>();

        public InnerError InnerError { get; set; }
    }

    public class InnerError
    {
        public int ErrorCode { get; set; }

        public Dictionary<string, string> ErrorDataDict { get; set; } = new Dictionary<string, string>();

        public string Message { get; set; }

        public InnerError Inner { get; set; }

        /// <summary>
        /// The exception chain as a serializable error tree; a null exception gives null.
        /// </summary>
        public static implicit operator InnerError(Exception exception)
        {
            return exception == null
                ? null
                : new InnerError()
                {
                    ErrorCode = exception.GetType().GetProperty("ErrorCode")?.GetValue(exception) as int? ?? 540000,
                    ErrorDataDict = exception.Data.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => exception.Data[k]?.ToString()),
                    Message = exception.Message,
                    Inner = exception.InnerException
                };
        }
    }

    public class DataMonitoringDeleteRequestModel
    {
        public List<string> IdList { get; set; }
    }

    public class DataMonitoringStatusRequestModel
    {
        public bool Enabled { get; set; }

        public List<string> IdList { get; set; }
    }

    public class DataMonitoringStatusInfoBaseModel
    {
        public string Status { get; set; }

        public bool AlarmStatus { get; set; }

        public DateTime? ExecutionTime { get; set; }

        public DateTime? LastAlarmTime { get; set; }

        public DateTime? LastErrorTime { get; set; }
    }

    public class DataMonitoringStatusInfoModel : DataMonitoringStatusInfoBaseModel
    {
        public object LastAlarmValue { get; set; }

        public string LastAlarmContent { get; set; }

        public string LastErrorMessage { get; set; }

        public string LastErrorCode { get; set; }
    }
}
