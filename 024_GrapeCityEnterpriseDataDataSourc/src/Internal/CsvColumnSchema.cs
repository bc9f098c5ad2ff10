using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Csv.Internal
{
    /// <summary>
    /// Csv文件云端数据集列结构
    /// </summary>
    public class CsvColumnSchema:ColumnSchema
    {
        /// <summary>
        /// 初始化 <see cref="CsvColumnSchema"/> 的新实例。
        /// </summary>
        public CsvColumnSchema()
        {
        }
        /// <summary>
        /// Csv数据集序列
        /// </summary>
        public int Index { get; set; }
    }
}
