/*
 * Carries a SQL run's outcome: success flag, error code and message, result-set list and a
 * data-table string.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class SqlExecuteResult
    {
        public bool Success { set; get; }
        public int ErrorCode { set; get; }
        public string ErrorMessage { set; get; }
        public List<object> ResultSetList { set; get; }
        public string DataTable { set; get; }
    }
}
