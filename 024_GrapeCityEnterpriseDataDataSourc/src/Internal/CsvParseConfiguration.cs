namespace GrapeCity.Enterprise.Data.DataSource.Csv.Internal
{
    /// <summary>
    /// Csv文件的解析配置
    /// </summary>
    public class CsvParseConfiguration
    {
        /// <summary>
        /// csv解析行模式标识
        ///  默认值 \n
        /// </summary>
        public string LineDelimiter { get; set; }

        /// <summary>
        /// csv解析列分割模式标识
        /// 默认值 ,
        /// </summary>
        public string ColumnDelimiter { get; set; }

        /// <summary>
        /// Csv文件解析 单元格边界模式标识
        ///  默认值 "
        /// </summary>
        public string QuoteMark { get; set; }

        /// <summary>
        /// 编码代码页
        /// 未设置时使用 65001（UTF8）；
        /// 1200为UTF16代码页（LE类型，小尾顺序编码）；
        /// 1201为UTF16代码页（BE类型，大尾顺序编码）；
        /// 12000为UTF32代码页（LE类型，小尾顺序编码）；
        /// 12001为UTF32代码页（BE类型，大尾顺序编码）
        /// </summary>
        public int? Codepage { get; set; }
    }
}
