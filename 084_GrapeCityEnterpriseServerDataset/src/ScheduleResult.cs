/*
 * Outcome of a scheduled run: status, error code and message, and a list of string-and-number
 * pairs for exceptional items, all filled by the constructor.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class ScheduleResult
    {
        public Status Status { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public List<(string, int)> ExceptionalList { get; set; }

        public ScheduleResult(Status status, int errorCode, string errorMess, List<(string, int)> exceList)
        {
            ExceptionalList = exceList;
            Status = status;
            ErrorCode = errorCode;
            ErrorMessage = errorMess;
        }
    }
}
