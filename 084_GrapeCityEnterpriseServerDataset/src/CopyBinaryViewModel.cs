/*
 * Arguments for a binary copy: database connection info, the SQL to run, and a retry limit that
 * defaults to ten.
 */
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// 从文件拷贝数据CopyBinary()需要参数
    /// </summary>
    public class CopyBinaryViewModel
    {
        public AnalysisDbInfo DbInfo { get; set; }

        public string SQL { get; set; }

        public int MaxRetry { get; set; } = 10;
    }
}
